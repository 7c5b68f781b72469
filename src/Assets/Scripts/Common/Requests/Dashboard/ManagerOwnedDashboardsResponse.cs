/*
 * Reply for owned dashboards: a map of entries, each with an expires string, plus a timestamp kept
 * as a string.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

namespace  Dramevio.Common.Requests.Dashboard
{
    public class ManagerOwnedDashboardsResponse : DataResponse
    {
        /// <summary>
        /// Required.Always makes Json.NET reject a reply where this key is missing or null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public Dictionary<string, ManagerOwnedDashboard> managerOwnedDashboards;
        public string managerOwnedDashboardsTimestamp;

        public class ManagerOwnedDashboard
        {
            public string expires;
        }
    }
}
