/*
 * Reply to CreateDashboardReportRequest, carrying back only a userId besides the DataResponse base
 * members.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class CreateDashboardReportResponse : DataResponse
    {
		public string userId;
    }
}
