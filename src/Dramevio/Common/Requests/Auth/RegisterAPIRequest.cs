/*
 * Registers an account by POSTing a JSON report to the register endpoint. The constructor only
 * stores the inputs. OnPreExecute runs when the request executes, builds the report and attaches
 * it as a form, which makes the base class send a POST.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
	using Utils;
    using Dramevio.Core;

    public class RegisterAPIRequest : AppDataRequest<RegisterAPIResponse>
    {
		private const string URL_FORMAT = "{0}/api/register";

        private string _contact;
        private string _password;
        private string _username;
        private bool _viaPhone;

        public RegisterAPIRequest(string apiHost, string contact, string password, bool viaPhone, string username = null)
        {
            RequestUrl = string.Format(URL_FORMAT, apiHost);
            
            _contact  = contact;
            _password = password;
            _viaPhone = viaPhone;

            _username = username;
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form = new WWWForm();

            var filteredPhone = UserProfileUtils.FilteredPhone(_contact);

            // The contact goes under "phone" or "email" depending on viaPhone. nickName is always
            // derived from the contact through UserProfileUtils.FilteredPhone, even for email
            // sign-ups.
            var report = new Dictionary<string, string>
                         {
                             { "password", _password },
                             { _viaPhone ? "phone" : "email", _contact },
                             { "nickName", filteredPhone }
                         };

            // username is sent only when a non-empty one was given.
            if (!string.IsNullOrEmpty(_username)) report.Add("username", _username);

            var serializedReport = Utils.Json.SerializeToString(report, true);

            if (AppConfig.Instance.NetworkDebug)
            {
                // The log gets a copy with the password masked; the form still carries the real
                // password.
                var loggedReport = new Dictionary<string, string>(report);
                loggedReport["password"] = "***";
                Debug.Log("RegisterAPIRequest.Report = \n" + Utils.Json.SerializeToString(loggedReport, true));
            }
            form.AddField("report", serializedReport);
            context.wwwForm = form;

            return base.OnPreExecute(context);
        }
    }
}
