/*
 * GET request asking whether a WeChat user with this unionId, openId and app already exists; the
 * values are inserted into the query as given.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckWeChatUserExistsRequest : AppDataRequest<CheckWeChatUserExistsResponse>
    {
        private const string _URL_FORMAT = "/api/wechat/user/exists?unionId={0}&openId={1}&app={2}";

        public CheckWeChatUserExistsRequest(string apiHost, string unionId, string openId, string app) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, unionId, openId, app);
        }
    }
}
