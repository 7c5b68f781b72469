/*
 * Sends a list of package and topic pairs to the sync endpoint as one JSON text in the POST
 * argument addProgressBlocker.
 */
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    public class AddProgressBlockerRequest : SyncRequest<AddProgressBlockerResponse>
    {
        private readonly AddProgressBlockerDataList _results;

        public AddProgressBlockerRequest(AddProgressBlockerDataList lessonResults)
        {
            // The list is kept by reference, so entries added before the arguments are collected
            // are included.
            _results = lessonResults;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>()
            {
                {"addProgressBlocker", Common.Utils.Json.SerializeToString(_results, true) }
            };
        }

        public class AddProgressBlockerDataList
        {
            /// <summary>
            /// Starts empty, so it is not null when serialized.
            /// </summary>
            public List<AddProgressBlockerData> addProgressBlocker = new List<AddProgressBlockerData>();
        }

        public class AddProgressBlockerData
        {
            public int packageId;
            public int topicId;
        }
    }
}
