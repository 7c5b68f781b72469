using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckUsernameExistsResponse : DataResponse
    {
        public bool exist;
    }
}
