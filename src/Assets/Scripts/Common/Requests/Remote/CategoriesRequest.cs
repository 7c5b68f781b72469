/*
 * Requests categories for one or more features and defines the reply. The request sends the last
 * known timestamp, asks for deep nesting, and joins the feature ids into one comma list. The reply
 * maps each feature to its category ids and category records.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Common.Requests.Remote {	

	/// <summary>
	/// Request for categories
	/// </summary>
	public class CategoriesRequest : SyncRequest<CategoriesResponse> {

		readonly long		_timestamp;
        readonly string[] _featureIds;

        public CategoriesRequest(long timestamp, params int[] featureIds) {
			_timestamp = timestamp;
            // Ids are turned into strings once, when the request is built.
            _featureIds = featureIds.Select(id => id.ToString()).ToArray();
		}

		public override Dictionary<string, string> CollectGetArgs() {

            var kvIds = _featureIds.Aggregate(string.Empty, (ids, id) => ids + id + ',');
            // For ids 4 and 7, Aggregate yields 4,7, and Substring drops the final comma. At least
            // one id is required: with none, the length is -1 and Substring throws.
            return new Dictionary<string, string>(1) { { "categoriesByFeaturesTimestamp", _timestamp.ToString() }, { "useDeepNesting", "true" }, { "featureIds", kvIds.Substring(0, kvIds.Length - 1) } };
		}
	}

	/// <summary>
	/// Data Response after call request using categoryRequest object
	/// </summary>
	public class CategoriesResponse : DataResponse {
        /// <summary>
        /// Required.Always makes Json.NET reject a reply where this key is missing or null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public Dictionary<string, Categories> categoriesByFeatures;
        public long categoriesByFeaturesTimestamp;

        public class Categories
        {
            public Dictionary<string, List<string>> categoryIds;
            public Dictionary<string, CategoryData> categories;            
        }

		public class CategoryData {
			public string name;
			public string icon;
		    /// <summary>
		    /// packages and subCategories start as empty arrays, not null.
		    /// </summary>
		    public string[] packages = new string[0];
            public string[] subCategories = new string[0];
		}
    }
}
