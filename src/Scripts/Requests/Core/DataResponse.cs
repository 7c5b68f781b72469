/*
 * Common reply fields that every response type inherits; result is none (0) when the JSON lacks
 * it.
 */
using System;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Core
{
    public class DataResponse
    {
        public enum ResponseResults
        {
            none = 0,
            success = 1,
            fail = 2,
            failed = 3
        };

        public int serverProcessingTime;
        public long serverTime;
        public ResponseResults result;
        
        /// <summary>
        /// To prevent cache outdate
        /// </summary>
        public DateTime receiveTime;

        public DataResponse()
        {
            // Stamps the time of construction in UTC, which for a deserialized reply is when it
            // was parsed here, unless the JSON sets receiveTime.
            receiveTime = DateTime.UtcNow;
        }
    }
}
