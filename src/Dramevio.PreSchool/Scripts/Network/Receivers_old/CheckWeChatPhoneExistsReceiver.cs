using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class CheckWeChatPhoneExistsReceiver : RequestReceiver<CheckWeChatPhoneExistsRequest, CheckWeChatPhoneExistsResponse>
    {
        public CheckWeChatPhoneExistsReceiver(string phone, string unionId) : base(new CheckWeChatPhoneExistsRequest(App.Instance.ServerInfo.apiHost, phone, unionId))
        {
        }
    }
}
