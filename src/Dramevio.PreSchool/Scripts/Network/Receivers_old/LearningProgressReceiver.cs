using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network {
    public class LearningProgressReceiver : SyncReceiver {
        LearningProgressRequest _request;

        public LearningProgressReceiver() {
            var cached = ResponseCaching.LoadLearningProgressFromCache(AppSettings.Instance.AuthSettings.UserID);
            _request = new LearningProgressRequest(cached.learningProgressTimestamp);
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal() {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            App.Instance.MapModel.ParseLearningProgress(UpdateAndRetrieveFromCache(_request.Result));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            FireOnReceive(false, sender.Error);
        }
    }
}
