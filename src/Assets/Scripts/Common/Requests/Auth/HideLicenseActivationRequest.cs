/*
 * Builds a POST that sets one boolean option, hla, for a given spid, platform and app version
 * under a feature key. The constructor renders the JSON text once and keeps it in post, and
 * OnPreExecute later wraps that text in a form before the base step runs.
 */
using Dramevio.Common.Requests.Core;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class HideLicenseActivationRequest : AppDataRequest<HideLicenseActivationResponse>
    {
        private const string URL_FORMAT = "{0}/api/admin/client/appUpdates/addAppOptions";
        private string post;

        public HideLicenseActivationRequest(string apiHost, string feature, string spid, string platform, string version, bool value) : base(string.Empty)
        {
            RequestUrl = string.Format(URL_FORMAT, apiHost);
            // Doubled braces come out of string.Format as single literal braces, so feature f,
            // version 7 and value true give {"f": [{"spid": ..., "platform": ..., "7": {"hla":
            // true}}]}.
            post =
            @"{{'{0}': [
            {{
                'spid': '{1}',
                'platform': '{2}',
                '{3}': 
                {{
                    'hla': {4}
                }}
            }}]}}";
            // replace singe quote with double (for json)
            post = post.Replace(@"'", @"""");
            // Formatting runs after the quote swap, so quotes inside the supplied values are left
            // as given. The value is written as lowercase true or false, the JSON literals, rather
            // than bool's True or False.
            post = string.Format(post, feature, spid, platform, version, value ? "true" : "false");

            if (AppConfig.Instance.NetworkDebug) Debug.Log("addAppOptions.Report = \n" + post);
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var wwwForm = new WWWForm();
            // The whole JSON text travels as the single form field named report.
            wwwForm.AddField("report", post);
            context.wwwForm = wwwForm;
            return base.OnPreExecute(context);
        }
    }
}
