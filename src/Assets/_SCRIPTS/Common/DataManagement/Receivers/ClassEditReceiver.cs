/*
 * Sends a class edit report through the sync request that SyncReceiver manages, and maps the
 * server's reply to success or failure. The constructor wraps the data in a request and pushes it.
 * Receive executes the sync request. The success override reads the typed result from the inner
 * request rather than from the event payload.
 */
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ClassEditReceiver : SyncReceiver
    {
        public Requests.Dashboard.ClassEditResponse Result;

        readonly Requests.Dashboard.ClassEditRequest _request;

        public ClassEditReceiver(Requests.Dashboard.ClassEditRequest.BaseClassEditReportData data)
        {
            _request = new Requests.Dashboard.ClassEditRequest(data);
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            Result = _request.Result;

            if (Result == null)
            {
                FireOnReceive(false, "Unable to receive class edit response");
            }
            else if (Result.results.classEdits[0].errorCode != 0)
            {
                // Only the first classEdits entry is checked; a nonzero errorCode there fails the
                // whole receive with that entry's errorDescr.
                FireOnReceive(false, Result.results.classEdits[0].errorDescr);
            }
            else
            {
                FireOnReceive(true, string.Empty);
            }
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
