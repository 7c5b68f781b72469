using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class GetWeChatUserPhoneReceiver : RequestReceiver<GetWeChatUserPhoneRequest, GetWeChatUserPhoneResponse>
    {
        public GetWeChatUserPhoneReceiver(string unionId, string openId) : base(new GetWeChatUserPhoneRequest(App.Instance.ServerInfo.apiHost, unionId, openId, "TP"))
        {
        }
    }
}
