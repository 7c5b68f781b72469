using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckUserContactResponse : DataResponse
    {
        public bool exist;
    }
}
