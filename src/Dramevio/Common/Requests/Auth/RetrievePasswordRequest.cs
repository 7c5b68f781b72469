/*
 * Asks the JSP service to start a password reset for an email in a given locale; the email is
 * URL-encoded and the locale is inserted as given.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class RetrievePasswordRequest : AppDataRequest<DramevioResetPassResponse>
    {
        private const string _RESET_URL_FORMAT = "/service/retrievePassword.jsp?email={0}&locale={1}";

        public RetrievePasswordRequest(string apiHost, string mail, string locale) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _RESET_URL_FORMAT, UrlEncode(mail), locale);
            UnityEngine.Debug.Log(RequestUrl);
        }
    }


    /// <summary>
    /// Reply whose errorCode is read from "ErrorCode", defaulting to 3, and whose text comes from
    /// "info".
    /// </summary>
    public class DramevioResetPassResponse : DataResponse
    {
        [Newtonsoft.Json.JsonProperty("ErrorCode")]
        public int errorCode = 3;

        [Newtonsoft.Json.JsonProperty("info")]
        public string errorDescription;
    }
}
