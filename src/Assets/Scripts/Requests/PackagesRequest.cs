/*
 * Fetches the available packages for a set of feature ids. The constructor converts the int ids to
 * strings once. CollectGetArgs joins them with commas and adds the timestamp and
 * useDeepNesting=true as GET arguments.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Fetching available packages
    /// </summary>
    public class PackagesRequest : SyncRequest<PackagesResponse>
    {
        #region Fetch structs

        private readonly string[] _featureIds;
        private readonly long     _timestamp;

        #endregion Fetch structs

        #region Constructor

        /// <summary>
        ///     Request to fetch packages
        /// </summary>
        public PackagesRequest(long timestamp, params int[] featureIds)
        {
            _timestamp  = timestamp;
            // Ids become strings here, so CollectGetArgs only has to join them.
            _featureIds = featureIds.Select(id => id.ToString()).ToArray();
        }

        #endregion Constructor

        #region Base method override

        /// <summary>
        ///     Fetch only featured packages.
        /// </summary>
        public override Dictionary<string, string> CollectGetArgs()
        {
            // Each id gets a trailing comma: ids 1 and 2 give "1,2,", and the Substring below
            // drops the last comma to make "1,2". With no ids the string is empty and Substring(0,
            // -1) throws, so at least one feature id must be passed.
            string featureIdsStr = _featureIds.Aggregate(string.Empty, (ids, id) => ids + id + ',');
            return new Dictionary<string, string>
                       {
                           { "packagesByFeaturesTimestamp", _timestamp.ToString() }, 
                           { "useDeepNesting", "true" }, 
                           { "featureIds", featureIdsStr.Substring(0, featureIdsStr.Length - 1) }, 
                       };
        }

        #endregion
    }
}
