using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class CheckUserContactReceiver : RequestReceiver<CheckUserContactRequest, CheckUserContactResponse>
    {
        public CheckUserContactReceiver(string contact) : base(new CheckUserContactRequest(App.Instance.ServerInfo.apiHost, contact))
        {
        }
    }
}
