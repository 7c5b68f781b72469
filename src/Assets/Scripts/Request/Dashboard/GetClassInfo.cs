/*
 * Requests the name of one class for a given user.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    public class GetClassInfo : AppDataRequest<GetclassInfoResponse>
    {
        private const string URL_FORMAT = "{0}/api/class-info?classId={1}&userId={2}";

        public GetClassInfo(string apiHost, string classId, string userId)
        {
            // Unlike the other URL builders here, the host is a format argument rather than
            // concatenated, and the parameterless base constructor is used.
            RequestUrl = string.Format(URL_FORMAT, apiHost, classId, userId);
        }
    }
}
