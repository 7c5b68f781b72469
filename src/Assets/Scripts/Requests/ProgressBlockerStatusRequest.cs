/*
 * Posts a list of int package ids to ask for their progress blocker status. The
 * ProgressBlockerDataList is serialized as {"getProgressBlocker":[ids]} under a form key of the
 * same name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class ProgressBlockerStatusRequest : SyncRequest<ProgressBlockerStatusResponse>
    {
        private readonly ProgressBlockerDataList _packageIds;

        public ProgressBlockerStatusRequest(ProgressBlockerDataList packageIds)
        {
            // Stored by reference; ids added to the list before CollectPostArgs runs are sent.
            _packageIds = packageIds;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>(1)
            {
                {"getProgressBlocker", Json.SerializeToString(_packageIds)}
            };
        }

        public class ProgressBlockerDataList
        {
            /// <summary>
            /// Starts empty, so an unfilled list posts {"getProgressBlocker":[]}.
            /// </summary>
            public List<int> getProgressBlocker = new List<int>();
        }
    }
}
