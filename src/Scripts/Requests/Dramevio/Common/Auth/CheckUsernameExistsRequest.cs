/*
 * GET request asking whether a username is taken; the username is URL-encoded. The reply field is
 * named exist, in the singular.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckUsernameExistsRequest : AppDataRequest<CheckUsernameExistsResponse>
    {
        private const string _URL_FORMAT = "/api/user/username/exists?username={0}";

        public CheckUsernameExistsRequest(string apiHost, string username) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(username));
        }
    }

    public class CheckUsernameExistsResponse : DataResponse
    {
        public bool exist;
    }
}
