/*
 * Logs in with username and password by POSTing a JSON report to the login endpoint, and reads the
 * reply as LoginResponse. The constructor stores the credentials. OnPreExecute builds the report
 * when the request runs and attaches it as a form, so the base class uses POST.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
    public class LoginRequest : AppDataRequest<LoginResponse>
    {
        private const string URL_FORMAT = "{0}/api/login";

        private string _username;
        private string _password;

        public LoginRequest(string apiHost, string username, string password) : base(string.Empty)
        {
            RequestUrl = string.Format(URL_FORMAT, apiHost);

            _username = username;
            _password = password;
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form = new WWWForm();

            var report = new Dictionary<string, string>
                         {
                             { "username", _username },
                             { "password", _password }
                         };

            var serializedReport = Utils.Json.SerializeToString(report, true);

            if (AppConfig.Instance.NetworkDebug)
            {
                // The debug log shows a copy with the password masked; the form sends the real
                // one.
                var loggedReport = new Dictionary<string, string>(report);
                loggedReport["password"] = "***";
                Debug.Log("LoginRequest.Report = \n" + Utils.Json.SerializeToString(loggedReport, true));
            }
            form.AddField("report", serializedReport);
            context.wwwForm = form;

            return base.OnPreExecute(context);
        }
    }
}
