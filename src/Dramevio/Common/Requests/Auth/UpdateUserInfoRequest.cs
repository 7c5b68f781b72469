/*
 * Updates the user's phone and password by POSTing a JSON report to the update-user-profile
 * endpoint. OnPreExecute builds the report at execution time and attaches it as a form, which
 * makes the base class use POST.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
	using Utils;
    using Dramevio.Core;

    public class UpdateUserInfoRequest : AppDataRequest<UpdateUserInfoResponse>
    {
		private const string URL_FORMAT = "{0}/api/update-user-profile";

        private string _phone;
        private string _password;

        public UpdateUserInfoRequest(string apiHost, string phone, string password)
        {
            RequestUrl = string.Format(URL_FORMAT, apiHost);
            
            _phone = phone;
            _password = password;
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form = new WWWForm();

            // Both keys are always added, whatever values the constructor received.
            var report = new Dictionary<string, string>
                         {
                             { "phone", _phone },
                             { "password", _password }
                         };

            var serializedReport = Utils.Json.SerializeToString(report, true);

            if (AppConfig.Instance.NetworkDebug)
            {
                // Only this logged copy has the password replaced by "***"; the submitted report
                // keeps the real value.
                var loggedReport = new Dictionary<string, string>(report);
                loggedReport["password"] = "***";
                Debug.Log("UpdateUserInfoRequest.Report = \n" + Utils.Json.SerializeToString(loggedReport, true));
            }
            form.AddField("report", serializedReport);
            context.wwwForm = form;

            return base.OnPreExecute(context);
        }
    }
}
