using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Purchase;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class OrderReceiver : BaseReceiver
    {
        public OrderResponse Result { get; private set; }

        private readonly OrderRequest _request;

        public OrderReceiver(string packageId, string optionId, string venderId) : base(true)
        {
            _request = new OrderRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.AuthSettings.UserID,
                packageId, optionId, venderId, AppSettings.Instance.SPID, (long)Timestamp.NowMilliseconds);
            _request.OnResponseSuccess += (sender, e) =>
            {
                Result = e as OrderResponse;
                bool ok = Result != null && !string.IsNullOrEmpty(Result.orderId);
                FireOnReceive(ok, ok ? string.Empty : "No order");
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
