using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class PhoneCheckRequest : AppDataRequest<PhoneCheckResponse>
    {
        private const string _URL_FORMAT = "/api/phone/check?phone={0}";

        public PhoneCheckRequest(string apiHost, string phone) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(phone));
        }
    }
}
