/*
 * Holds the progress blocker duration and its day limit from the server as two long fields on top
 * of DataResponse.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
    /// <summary>
    ///     Progress Blocker Duration Response
    /// </summary>
    public class ProgressBlockerDurationResponse : DataResponse
    {
        public long progressBlockerDuration;
        public long progressBlockerDayLimit;
    }
}
