using Dramevio.Common.Requests.Auth;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    public class WeChatAuthReceiver : RequestReceiver<WeChatAuthRequest, WeChatAuthResponce>
    {
        public WeChatAuthReceiver(string code) : base(new WeChatAuthRequest(App.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID, "TP", code))
        {
        }

        public WeChatAuthResponce Responce
        {
            get { return Response; }
        }
    }
}
