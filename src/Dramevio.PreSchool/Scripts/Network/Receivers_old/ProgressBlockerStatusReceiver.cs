using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.PreSchool.Blocker;

namespace Dramevio.PreSchool.Network
{
    /// <summary>Loads the user's progress blockers on the map's packages into ProgressBlocker.</summary>
    public class ProgressBlockerStatusReceiver : SyncReceiver
    {
        private readonly ProgressBlockerStatusRequest _request;

        public ProgressBlockerStatusReceiver()
        {
            var ids = new ProgressBlockerStatusRequest.ProgressBlockerDataList();
            if (App.Instance.MapModel != null)
                foreach (string id in App.Instance.MapModel.PackagesList)
                    ids.getProgressBlocker.Add(int.Parse(id));
            _request = new ProgressBlockerStatusRequest(ids);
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
            ProgressBlocker.Instance.Init(_request.Result.getProgressBlocker, _request.Result.serverTime);
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
