using Dramevio.Common.Requests.Auth;

namespace Dramevio.PreSchool.Network
{
    public class SMSVerificationVerifyReceiver : RequestReceiver<SMSVerificationVerifyRequest, SMSVerificationResponse>
    {
        public SMSVerificationVerifyReceiver(string contact, string code, string userId) : base(new SMSVerificationVerifyRequest(App.Instance.ServerInfo.apiHost, contact, code, userId))
        {
        }
    }
}
