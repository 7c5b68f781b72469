using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class CheckSignInResponse : DataResponse
    {
        public int checkSignInStatus;
    }
}
