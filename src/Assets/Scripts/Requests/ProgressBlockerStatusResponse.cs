/*
 * Reads the progress blocker status list, which is required in the reply. Each record pairs a
 * package id and topic id with a start and end timestamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class ProgressBlockerStatusResponse : DataResponse
    {
        [JsonProperty(Required = Required.Always)]
        public List<ProgressBlockerStatusRecord> getProgressBlocker;

        public class ProgressBlockerStatusRecord
        {
            public int  packageId;
            public int  topicId;
            public long startTimestamp;
            public long endTimestamp;
        }
    }
}
