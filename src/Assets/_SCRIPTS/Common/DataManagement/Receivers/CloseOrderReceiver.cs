/*
 * Closes a purchase order on the API host with the order id, sandbox flag and receipt data, and
 * exposes the server's reply as Result. The success lambda ignores the event payload and reads the
 * request's own Result, so a missing result becomes a failure with a fixed message. Transport
 * failures forward the request's error text.
 */
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Purchase;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class CloseOrderReceiver : BaseReceiver
    {
        public CloseOrderResponse Result { get; private set; }

        readonly CloseOrderRequest _closeOrderRequest;

        public CloseOrderReceiver(string orderId, bool isSandbox, string receiptData)
            : base(true)
        {
            _closeOrderRequest = new CloseOrderRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, orderId, isSandbox, receiptData);
            _closeOrderRequest.OnResponseSuccess += (o, e) => OnOrderRecieved(_closeOrderRequest.Result);
            _closeOrderRequest.OnResponseFailure += OnOrderFailed;
        }

        protected override void ReceiveInternal()
        {
            _closeOrderRequest.Execute();
        }

        void OnOrderFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        void OnOrderRecieved(CloseOrderResponse result)
        {
            // Result is set before the null check, so it reads null after a close that returned
            // nothing.
            Result = result;
            if (result == null)
            {
                FireOnReceive(false, "Close order failed");
                return;
            }

            FireOnReceive(true, string.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_closeOrderRequest != null && _closeOrderRequest.State == RequestState.Running)
            {
                _closeOrderRequest.Abort();
            }
        }
    }
}
