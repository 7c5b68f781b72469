/*
 * Builds the request that sets the selected content version for a feature. Both constructors fill
 * in the same URL template. The first adds a platform parameter resolved from PlatformKeys; the
 * second adds a platform string supplied by the caller.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
	/// <summary>
	///     Explicit request for setting selected content version
	/// </summary>
	public class SetAppContentVersionRequest : AppDataRequest<SetAppContentVersionResponse>
	{
		/// <summary>
		/// Placeholders in order: host, featureId, appVersion, contentVersion, contentSubversion.
		/// </summary>
		private const string URL_FORMAT =
			"{0}/service/setAppContentVersion.jsp?featureId={1}&appVersion={2}&contentVersion={3}&contentSubversion={4}";

		public SetAppContentVersionRequest(string host, int featureId, int appVersion, int contentVersion,
			int contentSubversion) : base(string.Empty)
		{
			RequestUrl = string.Format(URL_FORMAT, host, featureId, appVersion, contentVersion, contentSubversion);
			// Resolve returns "android_google" when AppConfig.Instance.Store is set and "android"
			// otherwise, so "&platform=android_google" is appended only in the store case.
			string platform = PlatformKeys.Resolve();
			if (!platform.Equals(PlatformKeys.DRAMEVIO_ANDROID))
			{
				RequestUrl += "&platform=" + platform;
			}
		}

		public SetAppContentVersionRequest(string host, int featureId, int appVersion, int contentVersion,
			int contentSubversion, string platfomStr) : base(string.Empty)
		{
			RequestUrl = string.Format(URL_FORMAT, host, featureId, appVersion, contentVersion, contentSubversion);

			// A null or empty platform string leaves the platform parameter off; any other value
			// is appended without escaping.
			if (!string.IsNullOrEmpty(platfomStr))
			{
				RequestUrl += "&platform=" + platfomStr;
			}
		}
	}
}
