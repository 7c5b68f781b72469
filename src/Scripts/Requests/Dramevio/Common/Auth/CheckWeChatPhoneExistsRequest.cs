/*
 * GET request asking whether a phone is already linked for a WeChat unionId; both values are
 * inserted into the query as given.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckWeChatPhoneExistsRequest : AppDataRequest<CheckWeChatPhoneExistsResponse>
    {
        private const string _URL_FORMAT = "/api/wechat/phone/exists?phone={0}&unionId={1}";

        public CheckWeChatPhoneExistsRequest(string apiHost, string phone, string unionId) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, phone, unionId);
        }
    }
}
