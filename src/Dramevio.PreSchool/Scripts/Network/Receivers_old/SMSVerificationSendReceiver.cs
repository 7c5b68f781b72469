using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class SMSVerificationSendReceiver : RequestReceiver<SMSVerificationSendRequest, SMSVerificationResponse>
    {
        public SMSVerificationSendReceiver(string contact) : base(new SMSVerificationSendRequest(App.Instance.ServerInfo.apiHost, contact))
        {
        }
    }
}
