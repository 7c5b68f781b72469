/*
 * Asks the sync endpoint for manager-owned dashboards, passing the caller's last known timestamp
 * as the only GET argument.
 */
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ManagerOwnedDashboardsRequest : SyncRequest<ManagerOwnedDashboardsResponse>
    {
        private long _timeStamp;

        public ManagerOwnedDashboardsRequest(long managerOwnedDashboardsTimestamp)
        {
            _timeStamp = managerOwnedDashboardsTimestamp;
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            // The stored long is sent as its decimal string under managerOwnedDashboardsTimestamp.
            return new Dictionary<string, string>
            {
                {"managerOwnedDashboardsTimestamp", _timeStamp.ToString() }
            };
        }
    }
}
