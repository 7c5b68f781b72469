/*
 * Builds the GET URL that reports a payment result string for an order.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Purchase
{
    public class PayResultRequest : AppDataRequest<PayResultResponse> {
		private const string _PAY_RESULT_URL_FORMAT = "/service/PayResult.jsp?OrderId={0}&Result={1}";

		public PayResultRequest(string apiHost, string orderId, string result) : base(string.Empty) {
			// Both values go into the URL exactly as given.
			RequestUrl = string.Format(apiHost + _PAY_RESULT_URL_FORMAT, orderId, result);
		}
    }
}
