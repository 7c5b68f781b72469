/*
 * Builds the GET URL for the second license-activation endpoint and appends a comma-separated
 * package list.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace  Dramevio.Common.Requests.License
{
    public class ActivateLicense2Request : AppDataRequest<ActivateLicense2Response>
    {
        /// <summary>
        /// The template ends with an open PackageIds= so the joined ids can follow without a
        /// placeholder.
        /// </summary>
        private const string _ACTIVATE_LICENSE_URL_FORMAT = "/service/activateLicense2.jsp?SPID={0}&UserId={1}&LicenseKey={2}&PackageIds=";
        
        public ActivateLicense2Request(string apiHost, string spid, string userId, string licenseKey, List<string> packageIds) : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _ACTIVATE_LICENSE_URL_FORMAT, spid, userId, licenseKey);
            // Ids 12 and 34 give PackageIds=12,34; an empty list leaves the value empty.
            RequestUrl += string.Join(",", packageIds.ToArray());
        }
    }
}
