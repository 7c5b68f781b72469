/*
 * Builds GET URLs for a manager's dashboard report over a date range, always with report type
 * history. All three constructors format the same eleven-slot template. The first fixes the
 * department to all. The other two take a department, append one extra filter (a hotelId or a
 * classId) after formatting, and then turn spaces into %20. Dates are sent as year-month-day
 * without zero padding, and the timezone is taken from the device clock when the request is built.
 */
using System;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace  Dramevio.Common.Requests.Dashboard
{
    public class ManagerDashboardDataRequest : AppDataRequest<ManagerDashboardDataResponse>
    {

        /// <summary>
        /// Placeholders 0 to 10 are filled in the order the constructors pass them; av is fixed at
        /// 6 and is not a parameter.
        /// </summary>
        private const string _MANAGER_DASHBOARD_URL_FORMAT = "/service/getFeaturedManagerDashboardData2.jsp?dateStart={0}&dateEnd={1}&reporttype={2}&categoryId={3}&packageId={4}&targetLang={5}&timezone={6}&featureIds={7}&spid={8}&av=6&departmentId={9}&managerUserId={10}";
        public ManagerDashboardDataRequest(string apiHost, string spid, string featureId, string userId, LanguageCode lang, DateTime startDate, DateTime endDate, string categoryId, string packageId) : base(string.Empty)
        {
            string reportType = "history";
            // Month and day are not padded, so the third month's fifth day ends in -3-5, not
            // -03-05.
            string dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            string dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            // The zzz specifier gives the device's signed UTC offset, so a device at UTC+8
            // produces GMT+08:00 before UrlEncode is applied.
            string timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));

            // Slot 9 is departmentId and gets the literal all; this overload appends no hotel or
            // class filter.
            RequestUrl = string.Format(apiHost + _MANAGER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, reportType, categoryId, packageId, lang, timezone, featureId, spid, "all", userId);
        }

        public ManagerDashboardDataRequest(string apiHost, string spid, string featureId, string userId, LanguageCode lang, DateTime startDate, DateTime endDate, string categoryId, string packageId, string hotelId, string departmentId) : base(string.Empty)
        {
            string reportType = "history";
            string dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            string dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            string timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));
            string hotel = "&hotelId=" + hotelId;

            RequestUrl = string.Format(apiHost + _MANAGER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, reportType, categoryId, packageId, lang, timezone, featureId, spid, departmentId, userId);
            // The filter is concatenated after string.Format, so braces in hotelId cannot disturb
            // the format call.
            RequestUrl += hotel;
            // Only spaces are escaped here, and the replace runs over the whole URL, host and
            // every argument included.
            RequestUrl = RequestUrl.Replace(" ", "%20");
        }

        /// <summary>
        /// Dates come right after apiHost so that this overload differs in parameter types from the
        /// hotel one, which also has eleven parameters.
        /// </summary>
        public ManagerDashboardDataRequest(string apiHost, DateTime startDate, DateTime endDate, string spid, string featureId, string userId, LanguageCode lang, string categoryId, string packageId, string classId, string departmentId) : base(string.Empty)
        {
            string reportType = "history";
            string dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            string dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            string timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));
            // The filter appended here is classId.
            string hotel = "&classId=" + classId;

            RequestUrl = string.Format(apiHost + _MANAGER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, reportType, categoryId, packageId, lang, timezone, featureId, spid, departmentId, userId);
            RequestUrl += hotel;
            RequestUrl = RequestUrl.Replace(" ", "%20");
        }

    }
}
