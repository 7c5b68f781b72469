/*
 * Maps the capitalized JSON keys Result and ErrorDescription to lowercase fields, the same shape
 * as the close-order reply.
 */
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Purchase
{
    public class PayResultResponse : DataResponse
    {
        [JsonProperty("Result")]
        public string result;
        [JsonProperty("ErrorDescription")]
        public string errorDescription;

    }
}
