using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckUserContactRequest : AppDataRequest<CheckUserContactResponse>
    {
        private const string _URL_FORMAT = "/api/user/contact/exists?contact={0}";

        public CheckUserContactRequest(string apiHost, string contact) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _URL_FORMAT, UrlEncode(contact));
        }
    }
}
