using System;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class UserDashboardDataReceiver : BaseReceiver
    {
        public UserDashboardDataResponse RequestResult { get; private set; }

        private readonly UserDashboardDataRequest _request;

        public UserDashboardDataReceiver(DateTime? dateStart, DateTime? dateEnd, string packageId, string classId) : base(true)
        {
            var settings = AppSettings.Instance;
            _request = new UserDashboardDataRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, settings.UserSettings.Language,
                settings.Features[0].FeatureId.ToString(), settings.SPID, dateStart ?? DateTime.Today, dateEnd ?? DateTime.Today,
                settings.AuthSettings.UserID, packageId, string.Empty, classId);
            _request.OnResponseSuccess += OnSuccess;
            _request.OnResponseFailure += (sender, e) => FireOnReceive(false, sender.Error);
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void OnSuccess(IAppDataRequest sender, object e)
        {
            RequestResult = e as UserDashboardDataResponse;
            FireOnReceive(RequestResult != null, RequestResult != null ? string.Empty : "No dashboard data");
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_request.State == RequestState.Running)
                _request.Abort();
        }
    }
}
