/*
 * Holds the created orderId; unlike its sibling replies it does not derive from DataResponse.
 */
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Purchase
{
    public class OrderResponse
    {
        public string orderId;
    }
}
