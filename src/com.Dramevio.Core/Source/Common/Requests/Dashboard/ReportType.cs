/*
 * Report periods, with None at 0 before Daily, Weekly and Monthly.
 */
using UnityEngine;

namespace Dramevio.Common.Requests.Dashboard
{
    public enum ReportType
    {
        None = 0,
        Daily,
        Weekly,
        Monthly,
    }
}
