/*
 * Builds GET URLs for one user's dashboard report. The first constructor derives the date range
 * from a ReportType relative to the current time and leaves classId empty. The second takes
 * explicit dates and a classId and always asks for history. Both share one eleven-slot template
 * with av fixed at 8, unpadded year-month-day dates, and the device's UTC offset as the timezone.
 */
using Dramevio.Common.Requests.Core;
using System;

namespace Dramevio.Common.Requests.Dashboard
{
    public class UserDashboardDataRequest : AppDataRequest<UserDashboardDataResponse>
    {
        private const string _USER_DASHBOARD_URL_FORMAT = "/service/getFeaturedUserDashboardData2.jsp?dateStart={0}&dateEnd={1}&packageId={2}&categoryId={3}&targetLang={4}&timezone={5}&featureIds={6}&spid={7}&av=8&reporttype={8}&classId={9}&userId={10}";

        public UserDashboardDataRequest(string apiHost, LanguageCode lang, string featureId, string spid, ReportType type, string userId, string packageId, string categoryId) : base(string.Empty)
        {
            // These defaults hold for Daily and for any value the switch does not list: both dates
            // are today in UTC, and for an unlisted value the report type stays empty.
            var startDate = DateTime.UtcNow;
            var endDate = DateTime.UtcNow;
            var reportType = string.Empty;
            switch (type)
            {
                case ReportType.Daily:
                    reportType = "daily";
                    break;
                case ReportType.Weekly:
                    reportType = "weekly";
                    // The week start uses local time and the user's configured first day of the
                    // week; the end is six days later, giving a seven-day span.
                    startDate = DateTime.Now.StartOfWeek(Dramevio.Core.AppSettings.Instance.UserSettings.FirstDayOfWeek);
                    endDate = startDate.AddDays(6);
                    break;
                case ReportType.Monthly:
                    reportType = "history";
                    // Monthly asks for history from the first of the current UTC month. Adding a
                    // month and then subtracting a day lands on that month's last day, for example
                    // day 30 in a 30-day month.
                    startDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
                    var nextMonthFirstDay = startDate.AddMonths(1);
                    endDate = nextMonthFirstDay.AddDays(-1);
                    break;
            }

            var dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            var dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            var timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));
            // Slot 9, classId, gets an empty string in this overload.
            RequestUrl = string.Format(apiHost + _USER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, packageId, categoryId, lang, timezone, featureId, spid, reportType, string.Empty, userId);      
        }

        public UserDashboardDataRequest(string apiHost, LanguageCode lang, string featureId, string spid, DateTime startDate, DateTime endDate, string userId, string packageId, string categoryId, string classId) : base(string.Empty)
        {

            string reportType = "history";
            var dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            var dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            var timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));

            RequestUrl = string.Format(apiHost + _USER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, packageId, categoryId, lang, timezone, featureId, spid, reportType, classId, userId);
        }
    }
}
