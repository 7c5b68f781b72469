/*
 * Asks the sync endpoint for the user's owned packages and sends the timestamp given at
 * construction as the GET argument "ownedPackagesTimestamp".
 */
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Fetching subscriptions
    /// </summary>
    public class OwnedPackagesRequest : SyncRequest<OwnedPackagesResponse>
    {
        #region Fetch structs

        private long _timestamp;

        #endregion Fetch structs

        #region Constructor

        /// <summary>
        ///     Request to fetch packages
        /// </summary>
        public OwnedPackagesRequest(long timestamp)
        {
            // Stored once; each CollectGetArgs call sends the same value.
            _timestamp = timestamp;
        }

        #endregion Constructor

        #region Base method override

        /// <summary>
        /// The long is written as plain decimal text, for example 0 becomes "0".
        /// </summary>
        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string>
            {
                {"ownedPackagesTimestamp", _timestamp.ToString()}
            };
        }

        #endregion
    }
}
