/*
 * Asks the sync endpoint for the progress blocker duration and day limit through one GET argument;
 * the reply is read into ProgressBlockerDurationResponse.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.Common.Requests.Dashboard
{
    /// <summary>
    ///     Creates new Progress Blocker Duration Request
    /// </summary>
    public class ProgressBlockerDurationRequest : SyncRequest<ProgressBlockerDurationResponse>
    {

        public override Dictionary<string, string> CollectGetArgs()
        {
            // The timestamp argument is always the literal "0"; no value from the caller or from
            // an earlier reply is passed through.
            return new Dictionary<string, string>(1)
            {
                {"progressBlockerDurationTimestamp", "0"}
            };
        }

    }
}
