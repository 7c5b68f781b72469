using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.PreSchool.Blocker;

namespace Dramevio.PreSchool.Network
{
    /// <summary>Loads the parent's limits: the progress blocker length and the daily play time (SessionBlocker).</summary>
    public class ProgressBlockerDurationReceiver : SyncReceiver
    {
        private readonly ProgressBlockerDurationRequest _request;

        public ProgressBlockerDurationReceiver()
        {
            _request = new ProgressBlockerDurationRequest();
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            if (_request.Result == null)
            {
                FireOnReceive(false, "no answer");
                return;
            }
            ProgressBlocker.Instance.Duration = _request.Result.progressBlockerDuration;
            SessionBlocker.Instance.SessionBlockTime = _request.Result.progressBlockerDayLimit;
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
