using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class SMSVerificationVerifyRequest : AppDataRequest<SMSVerificationResponse>
    {
        private const string _URL_FORMAT = "/api/sms/verify?contact={0}&code={1}&userId={2}";

        public SMSVerificationVerifyRequest(string apiHost, string contact, string code, string userId) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(contact), UrlEncode(code), userId);
        }
    }
}
