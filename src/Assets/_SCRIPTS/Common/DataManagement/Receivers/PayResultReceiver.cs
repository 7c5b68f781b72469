using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Purchase;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class PayResultReceiver : BaseReceiver
    {
        public PayResultResponse Result { get; private set; }

        private readonly PayResultRequest _request;

        public PayResultReceiver(string orderId, string result) : base(true)
        {
            _request = new PayResultRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, orderId, result);
            _request.OnResponseSuccess += (sender, e) =>
            {
                Result = e as PayResultResponse;
                FireOnReceive(Result != null, Result != null ? string.Empty : "Pay result failed");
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
