/*
 * Reads packages grouped by two levels of string keys, plus the timestamp of the snapshot. Each
 * PackageData carries a name, an icon, topic ids and topics. Owned, DaysLeft and ExpirationDate
 * are settable properties that nothing in this class assigns, and Available is computed from the
 * first two.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Packages response
    /// </summary>
    public class PackagesResponse : DataResponse
    {
        #region Response data class

        public class PackageData
        {
            public string       name;
            public string       icon;
            public string[]     topicIds;
            public Dictionary<string, Topic> topics;

            /// <summary>
            /// Nothing in this class sets Owned, DaysLeft or ExpirationDate.
            /// </summary>
            public bool Owned { get; set; }

            public int      DaysLeft       { get; set; }

            public DateTime ExpirationDate { get; set; }

            public bool Available
            {
                // Examples: Owned with DaysLeft 5 or -1 gives true; Owned with DaysLeft 0 gives
                // false; not owned always gives false.
                get { return Owned && DaysLeft != 0; }
            }

            public class Topic
            {
                public string name;
                public string image;
                public string icon;
                public bool   isFree;
                public List<string> lessons;
            }
        }

        #endregion Response data class

        /// <summary>
        /// Required.Always makes a reply without packagesByFeatures fail to deserialize.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, Dictionary<string, PackageData>> packagesByFeatures;

        public long packagesByFeaturesTimestamp;
    }
}
