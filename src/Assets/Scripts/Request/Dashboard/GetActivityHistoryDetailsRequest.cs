/*
 * Builds a GET URL for a user's activity history between two dates. The query also carries the
 * manager ids, the service id, the API version, the device time zone and the target language.
 */
using Dramevio.Common.Requests.Core;
using System;


namespace Dramevio.Common.Requests.Dashboard
{
    public class GetActivityHistoryDetailsRequest : AppDataRequest<GetActivityHistoryDetailsResponse>
    {
        private const string _URL_FORMAT = "/service/getActivityHistoryDetails.jsp?userId={0}&managerUserId={1}&managerSigninId={2}&spid={3}&av={4}&timezone={5}&dateStart={6}&dateEnd={7}&targetLang={8}";

        public GetActivityHistoryDetailsRequest(string apiHost, string userId, string managerId, string managerSigninId, DateTime startDate, DateTime endDate, string spid, int apiVersion, LanguageCode lang)
            : base(string.Empty)
        {
            // Date parts are not zero-padded: month 3 and day 5 become -3-5, not -03-05, and the
            // time of day is dropped.
            string start = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
            string end = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
            // The zzz specifier gives an offset such as +02:00, producing GMT+02:00. It goes
            // through UrlEncode because a raw + in a query string would be read as a space.
            string timezone = UrlEncode(string.Format("GMT{0:zzz}", DateTime.UtcNow));
            // Arguments must follow the numbered placeholders: spid fills {3} although it is the
            // seventh constructor parameter.
            RequestUrl = string.Format(apiHost + _URL_FORMAT, userId, managerId, managerSigninId, spid,apiVersion, timezone, start, end, lang);
        }

    }
}
