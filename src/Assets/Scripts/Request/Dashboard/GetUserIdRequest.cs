/*
 * Looks up a user id by username.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetUserIdRequest : AppDataRequest<GetUserIdResponse>
    {
        private const string _URL_FORMAT = "/service/getUserId.jsp?username={0}&spid={1}&av={2}";

        /// <summary>
        /// username comes before apiHost here, unlike the host-first order of the other requests.
        /// </summary>
        public GetUserIdRequest(string username, string apiHost, string spid, int apiVersion)
            : base(string.Empty)
        {
            // Only the username is URL-encoded; spid and the API version are inserted as given.
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(username), spid, apiVersion);
        }
    }
}
