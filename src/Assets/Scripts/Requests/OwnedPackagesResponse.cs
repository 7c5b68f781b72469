/*
 * Reads owned packages keyed by string, plus the timestamp of the snapshot. Each
 * PackageOwnershipData holds an expiry, an activation date, order flags and a topic limit, with -1
 * defaults where the JSON leaves a value out.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Learning package subscription data response
    /// </summary>
    public class OwnedPackagesResponse : DataResponse
    {
        public long ownedPackagesTimestamp;

        /// <summary>
        /// The initializer gives an empty map before deserialization, but Required.Always still
        /// rejects a reply that omits the key.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, PackageOwnershipData> ownedPackages = new Dictionary<string, PackageOwnershipData>();

        #region Nested types

        public class PackageOwnershipData
        {

            /// <summary>
            /// -1 stays when the server sends no expires value.
            /// </summary>
            public long expires = -1;

            public long     activationDate = -1;

            public int orderByLesson;
            public int orderByTopic;
            /// <summary>
            /// -1 stays when the server sends no topicLimit.
            /// </summary>
            public int topicLimit = -1;

            #region Clone

            /// <summary>
            /// Copies only expires; activationDate and topicLimit go back to -1, and both order
            /// flags to 0.
            /// </summary>
            public PackageOwnershipData Clone()
            {
                return new PackageOwnershipData
                {
                    expires = expires
                };
            }

            #endregion Clone
        }

        #endregion Nested types
    }
}
