/*
 * Builds a close-order request. The order id and sandbox flag go in the URL, and the receipt data
 * is posted as form field receiptData. That form is attached in OnPreExecute before the base
 * pre-execute step runs.
 */
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Purchase
{
    public class CloseOrderRequest : AppDataRequest<CloseOrderResponse>
    {
        private const string _CLOSE_ORDER_URL_FORMAT = "/service/closeOrder.jsp?orderId={0}&sandbox={1}";
        private const string _POST_ID = "receiptData";
        private string _closeOrderPostData;

        public CloseOrderRequest(string apiHost, string orderId, bool sandbox, string receiptData) : base(string.Empty)
        {
            // sandbox is formatted through bool.ToString, so the URL carries True or False with a
            // capital letter.
            RequestUrl = string.Format(apiHost + _CLOSE_ORDER_URL_FORMAT, orderId, sandbox);            
            _closeOrderPostData = receiptData;
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var wwwForm = new WWWForm();
            wwwForm.AddField(_POST_ID, _closeOrderPostData);
            Context.wwwForm = wwwForm;

            return base.OnPreExecute(context);
        }

    }
}
