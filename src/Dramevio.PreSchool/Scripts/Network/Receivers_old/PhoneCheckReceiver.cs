using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class PhoneCheckReceiver : RequestReceiver<PhoneCheckRequest, PhoneCheckResponse>
    {
        public PhoneCheckReceiver(string phone) : base(new PhoneCheckRequest(App.Instance.ServerInfo.apiHost, phone))
        {
        }
    }
}
