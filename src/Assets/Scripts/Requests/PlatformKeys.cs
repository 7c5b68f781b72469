using Dramevio.Core;

namespace Dramevio.Common.Requests
{
	/// <summary>
	///     Enum of all platform keys used on the server. Required for IAP compatibility.
	/// </summary>
	public static class PlatformKeys
	{
		public const string STORE_ANDROID = "android_google";
		public const string DRAMEVIO_ANDROID = "android";
		public const string STORE_APPLE = "apple";
		public const string DRAMEVIO_APPLE = "apple_enterprise";
		public const string WINDOWS = "windows";

		/// <summary>
		/// Returns only Android keys: the store key when AppConfig.Instance.Store is set, otherwise
		/// the app's own.
		/// </summary>
		public static string Resolve()
		{
			if (AppConfig.Instance.Store)
			{
				return STORE_ANDROID;
			}

			return DRAMEVIO_ANDROID;
		}
	}
}
