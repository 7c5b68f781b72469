using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network {
    public class CheckSigninReceiver : SyncReceiver {
        CheckSignInRequest _request;

        public int CheckSignInStatus { get; private set; }

        public CheckSigninReceiver() {
            _request = new CheckSignInRequest(AppSettings.Instance.AuthSettings.SigninID);
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal() {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            if (_request.Result != null)
                CheckSignInStatus = _request.Result.checkSignInStatus;
            AnalyticsService.CheckSignInRequest(new AnalyticsService.RequestResultTemplate(_request.Result != null));
            FireOnReceive(_request.Result != null, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            AnalyticsService.CheckSignInRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            FireOnReceive(false, sender.Error);
        }
    }
}
