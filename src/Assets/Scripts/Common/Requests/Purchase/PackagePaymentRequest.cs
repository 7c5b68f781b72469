/*
 * Builds the GET URL for a package's payment options, with platform filled from
 * PlatformKeys.Resolve() when the request is built.
 */
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Purchase
{
    public class PackagePaymentRequest : AppDataRequest<PackagePaymentResponse>
    {            
		private const string _PACKAGE_PAYMENT_URL_FORMAT = "/service/getPackagePayment2.jsp?packageId={0}&SPID={1}&userLanguage={2}&platform={3}";
		
		public PackagePaymentRequest(string apiHost, string packageId, string spid, string language) : base(string.Empty)
        {
			// language is passed as a plain string, not a LanguageCode.
			RequestUrl = string.Format(apiHost + _PACKAGE_PAYMENT_URL_FORMAT, packageId, spid, language, PlatformKeys.Resolve());
		}		
	}				
}
