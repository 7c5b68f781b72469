/*
 * Reads the feedback service reply: a list of ResponseState records, each with an error code and
 * description.
 */
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Feedback response
    /// </summary>
    public class FeedbackResponse
    {
        public List<ResponseState> userFeedbacks;

        public class ResponseState
        {

            public int         errorCode;
            public string      errorDescr;
        }
    }
}
