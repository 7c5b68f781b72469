using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class CheckWeChatUserExistsReceiver : RequestReceiver<CheckWeChatUserExistsRequest, CheckWeChatUserExistsResponse>
    {
        public CheckWeChatUserExistsReceiver(string unionId, string openId) : base(new CheckWeChatUserExistsRequest(App.Instance.ServerInfo.apiHost, unionId, openId, "TP"))
        {
        }
    }
}
