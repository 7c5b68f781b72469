/*
 * Asks the report host to build a manager dashboard report in the given format for the current
 * user. Once the request succeeds, the returned CreateDashboardReportResponse is kept in Result.
 * The request is built and its handlers attached in the constructor; Receive executes it, and
 * Dispose aborts it while it is still running.
 */
using Dramevio.Common.Requests.Dashboard;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class CreateDashboardReportReceiver : BaseReceiver
    {
        private CreateDashboardReportRequest _request;

        public CreateDashboardReportReceiver(ManagerDashboardDataResponse data, ReportFormat format)
            : base(true)
        {
            _request = new CreateDashboardReportRequest(UnitySingleton<App>.Instance.ServerInfo.reportHost,
                data, format, Dramevio.Core.AppSettings.Instance.AuthSettings.UserID);

            _request.OnResponseSuccess += OnResponseSuccess;
            _request.OnResponseFailure += OnResponseFailure;
        }

        public CreateDashboardReportResponse Result { get; private set; }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void OnResponseSuccess(Requests.Core.IAppDataRequest sender, object e)
        {
            var result = e as CreateDashboardReportResponse;
            // Result changes only when the payload casts to the expected type. Otherwise it keeps
            // its earlier value and the failure carries a null error.
            if (result != null)
            {
                Result = result;
                FireOnReceive(true, string.Empty);
            }
            else
            {
                FireOnReceive(false, (string)null);
            }
        }

        private void OnResponseFailure(Requests.Core.IAppDataRequest sender, object e)
        {
            FireOnReceive(false, sender.Error);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_request != null && _request.State == Requests.Core.RequestState.Running)
            {
                _request.Abort();
            }
        }
    }
}
