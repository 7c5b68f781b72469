/*
 * Holds the app-version sync reply: update info for the app, per-feature content versions with
 * their timestamp, and the hla option. Content versions sit in a two-level map keyed first by
 * feature id and then by app version, both as strings. The two lookup methods search this map by
 * converting their int arguments to those keys.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;
using System;
using Object = System.Object;

namespace Dramevio.Common.Requests.Remote {

	/// <summary>
	/// Data Response after call request using AppVersionRequest object
	/// </summary>
	public class AppVersionResponse : DataResponse {
        public VersionInfo appUpdate;
        public long appContentVersionsByFeaturesTimestamp;
        /// <summary>
        /// For example, feature 3 with app version 12 is stored under ["3"]["12"].
        /// </summary>
        public Dictionary<string, Dictionary<string, AppContentData>> appContentVersionsByFeatures = new Dictionary<string, Dictionary<string, AppContentData>>();

        /// <summary>
        /// Defaults to a new object, so hla reads false when the reply omits appOptions.
        /// </summary>
        public HideLicenseKeys appOptions = new HideLicenseKeys();

        public class VersionInfo {
			public string description;
			public bool forceUpdate;
			public string url;
			public int version;
		}

        public class HideLicenseKeys
        {
            public bool hla;
        }

        /// <summary>
        /// Scans every entry and compares string keys; returns null when no feature or version
        /// matches.
        /// </summary>
        public AppContentData GetContentVersion(int featureId, int appVersionNeeded) {
			foreach (var featureContent in appContentVersionsByFeatures) {
				if (featureContent.Key == featureId.ToString()) {
					foreach (var contents in featureContent.Value) {
						if (contents.Key == appVersionNeeded.ToString()) {
							return contents.Value;
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Does the same lookup by direct key access; on a miss, data is null and the result is
        /// false.
        /// </summary>
        public bool TryGetContentVersion(int featureId, int appVersion, out AppContentData data)
        {
            Dictionary<string, AppContentData> dictionary;
            AppContentData contentData;

            if (appContentVersionsByFeatures.TryGetValue(featureId.ToString(), out dictionary) && dictionary.TryGetValue(appVersion.ToString(), out contentData))
            {
                data = contentData;
                return true;
            }

            data = null;
            return false;
        }
    }

	/// <summary>
	/// class for app_version_features_v1 response node
	/// </summary>
	public class AppContentData {
		public int version ;
	}
}
