using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class SMSVerificationResponse : DataResponse
    {
        public string Result;
        public int ErrorCode;
        public string ErrorDescription;
    }
}
