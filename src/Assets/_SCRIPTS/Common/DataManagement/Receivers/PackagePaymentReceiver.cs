using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Purchase;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class PackagePaymentReceiver : BaseReceiver
    {
        public PackagePaymentResponse Result { get; private set; }

        private readonly PackagePaymentRequest _request;

        public PackagePaymentReceiver(string packageId) : base(true)
        {
            _request = new PackagePaymentRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, packageId, AppSettings.Instance.SPID,
                AppSettings.Instance.UserSettings.Language.ToString());
            _request.OnResponseSuccess += (sender, e) =>
            {
                Result = e as PackagePaymentResponse;
                bool ok = Result != null && Result.paymentTypes != null;
                FireOnReceive(ok, ok ? string.Empty : "No payment types");
            };
            _request.OnResponseFailure += (sender, e) => FireOnReceive(false, sender.Error);
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_request.State == RequestState.Running)
                _request.Abort();
        }
    }
}
