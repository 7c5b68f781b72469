/*
 * Builds a registration request: username, SPID, an optional email and a random number go into the
 * URL query, while the password goes in a form body.
 */
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
    public class RegisterJSPRequest : AppDataRequest<RegisterJSPResponse>
    {
        private const string _REGISTER_URL_FORMAT = "/service/register.jsp?Username={0}&SPID={1}&rand={2}";

        public RegisterJSPRequest(string apiHost, string spid, string username, string password, string email) : base(string.Empty)
        {
            var emailStr = string.Empty;

            // A null or empty email leaves the Email parameter out of the query.
            if (!string.IsNullOrEmpty(email))
                emailStr = "&Email=" + email;

            // The email part is appended after the format string, so its text is not a format
            // placeholder.
            RequestUrl = string.Format(apiHost + _REGISTER_URL_FORMAT + emailStr, username, spid, Random.Range(0, int.MaxValue));
            Context.wwwForm = new WWWForm();
            Context.wwwForm.AddField("Password", password);
        }
    }
}
