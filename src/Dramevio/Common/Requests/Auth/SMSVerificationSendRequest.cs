using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class SMSVerificationSendRequest : AppDataRequest<SMSVerificationResponse>
    {
        private const string _URL_FORMAT = "/api/sms/send?contact={0}";

        public SMSVerificationSendRequest(string apiHost, string contact) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(contact));
        }
    }
}
