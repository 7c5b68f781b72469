/*
 * Requests the feature list for a user and defines the reply. The request sends the last known
 * timestamp and the user id as GET arguments. The reply holds a two-level map of Feature records
 * and a new timestamp.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    /// Request for features
    /// </summary>
    public class FeaturesRequest : SyncRequest<FeaturesResponse> {
		
		readonly long		_timestamp;	
		readonly string		_userId;	

		public FeaturesRequest(long timestamp, string userId) {
			_timestamp = timestamp;		
			_userId = userId;		
		}

		public override Dictionary<string, string> CollectGetArgs() {
            return new Dictionary<string, string>(1) { { "featuresTimestamp", _timestamp.ToString() }, { "UserId", _userId } };
        }
    }

	public class FeaturesResponse : DataResponse {
        /// <summary>
        /// Json.NET rejects a reply where features is missing or null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public Dictionary<string, Dictionary<string, Feature>> features;
        public long featuresTimestamp;

        public class Feature
        {
            public string type;
            public string name;
            /// <summary>
            /// cutoffs starts empty, so it is not null when the reply omits it.
            /// </summary>
            public Dictionary<string, string> cutoffs = new Dictionary<string, string>();
        }
    }
}
