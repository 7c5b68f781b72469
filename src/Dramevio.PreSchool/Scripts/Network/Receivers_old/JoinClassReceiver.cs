using System.Linq;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;

namespace Dramevio.PreSchool.Network
{
    public class JoinClassReceiver : SyncReceiver
    {
        private readonly JoinClassRequest _request;

        public JoinClassReceiver(string classId)
        {
            _request = new JoinClassRequest(new JoinClassRequest.JoinClassReportData { classId = classId });
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            var result = _request.Result;
            var edit = result == null || result.results == null ? null : result.results.classEdits.FirstOrDefault();
            FireOnReceive(edit != null && edit.errorCode == 0, edit == null ? "no answer" : "error " + edit.errorCode);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
