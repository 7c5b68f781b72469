using System.Collections.Generic;
using UnityEngine;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote {
	/// <summary>
	/// Check the version of app saved in device with server. This action will return a list of updated contents on server side.	
	/// </summary>
	public class AppVersionRequest : SyncRequest<AppVersionResponse>
    {
        readonly int _featureId;
        readonly int _appVersion;

        public AppVersionRequest(int appVersion, int featureId)
        {
            _appVersion = appVersion;
            _featureId = featureId;
        }

        /// <summary>
		/// Require parameters: feature_id, app_version
		/// </summary>
		public override Dictionary<string, string> CollectGetArgs()
        {
            // The capacity argument is only an initial size, and the dictionary grows to hold all
            // four entries. The feature id is sent under two keys. The content timestamp is always
            // "0".
            var args = new Dictionary<string, string>(1) { { "featureIds", _featureId.ToString() }, { "appFeatureId", _featureId.ToString() }, { "appVersion", _appVersion.ToString() }, { "appContentVersionsByFeaturesTimestamp", "0" } };

            var platform = PlatformKeys.Resolve();
            // Android requests leave the platform argument out. Every other platform sends it.
            if (platform != "android")
                args.Add("platform", platform);

            return args;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            // The locale is wrapped in an object and JSON-encoded into a field with the same name:
            // {"userLocale":"<language>"}.
            var userLangObj = new Dictionary<string, string>(1) { { "userLocale", Dramevio.Core.AppSettings.Instance.UserSettings.Language.ToString() } };
            return new Dictionary<string, string>(1) { { "userLocale", Json.SerializeToString(userLangObj, true) } };
        }
    }
}
