/*
 * Builds the GET arguments for a synchronous request that fetches repetition vocabulary for chosen
 * features. The constructor stores the timestamp and the feature ids as strings, and
 * CollectGetArgs sends both as query values.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
	public class RepetitionVocabularyByFeatureRequest : SyncRequest<RepetitionVocabularyByFeatureResponse>
	{
		private readonly string[] _featureIds;
		private readonly long _timestamp;

		public RepetitionVocabularyByFeatureRequest(long timestamp, params int[] featureIds)
		{
			_timestamp = timestamp;
			_featureIds = featureIds.Select(id => id.ToString()).ToArray();
        }

        public override Dictionary<string, string> CollectGetArgs()
		{
			// Ids 3 and 7 give "3,7,", and the Substring below trims this to "3,7". With no ids
			// the string is empty, Substring gets length -1, and ArgumentOutOfRangeException is
			// thrown.
			var featuresList = _featureIds.Aggregate(string.Empty, (ids, id) => ids + id + ',');

			var args = new Dictionary<string,string>(1)
			{
				{"repetitionVocabularyTimestamp", _timestamp.ToString()},
				{"featureIds", featuresList.Substring(0, featuresList.Length - 1)} //Delete last coma
			};

            return args;
		}
	}
}
