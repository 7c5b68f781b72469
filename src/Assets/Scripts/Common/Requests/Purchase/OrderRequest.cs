/*
 * Builds the GET URL that creates an order for a package, a payment option and a vendor.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Purchase
{
    public class OrderRequest : AppDataRequest<OrderResponse>
    {
        private const string _ORDER_URL_FORMAT = "/service/order.jsp?userId={0}&packageId={1}&paymentOptionId={2}&venderId={3}&SPID={4}&Auth={5}&Timestamp={6}";
        
        public OrderRequest(string apiHost, string userId, string packageId, string paymentOptionId, string vendorId, string spid, long timestamp) : base(string.Empty)
        {
            // userId fills two slots, userId and Auth; the query key is spelled venderId, as in
            // the template.
            RequestUrl = string.Format(apiHost + _ORDER_URL_FORMAT, userId, packageId, paymentOptionId, vendorId, spid, userId, timestamp);
        }
    }
}
