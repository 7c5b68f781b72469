using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network {
    public class OwnedPackagesReceiver : SyncReceiver {
        OwnedPackagesRequest _request;

        public OwnedPackagesReceiver() {
            var cached = ResponseCaching.LoadOwnedPackagesFromCache(AppSettings.Instance.AuthSettings.UserID);
            _request = new OwnedPackagesRequest(cached.ownedPackagesTimestamp);
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal() {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            App.Instance.MapModel.ParseOwnedPackages(UpdateAndRetrieveFromCache(_request.Result));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            FireOnReceive(false, sender.Error);
        }
    }
}
