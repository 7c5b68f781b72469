/*
 * Builds the GET URL for license activation, with the SPID, user, license key, language and an av
 * value.
 */
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.Requests.License
{
    public class ActivateLicenseRequest : AppDataRequest<ActivateLicenseResponse>
    {
        private const string _ACTIVATE_LICENSE_URL_FORMAT = "/service/activateLicense.jsp?SPID={0}&UserId={1}&LicenseKey={2}&lang={3}&av={4}";

        public ActivateLicenseRequest(string apiHost, string spid, string userId, string licenseKey, LanguageCode lang) : base(string.Empty)
        {
            // lang is inserted via its string form; av is read from AppSettings.API_VERSION when
            // the request is built, not passed in by the caller.
            RequestUrl = string.Format(apiHost + _ACTIVATE_LICENSE_URL_FORMAT, spid, userId, licenseKey, lang, AppSettings.Instance.API_VERSION);
        }
    }
}
