/*
 * Posts a dictionary of lesson timestamps and expects lesson results back. The dictionary is
 * wrapped in a private post object and serialized to JSON under the form key "getLessonResults".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class GetLessonResultRequest : SyncRequest<GetLessonResultResponse>
    {
        private readonly GetLessonResultPostData _postData;

        public GetLessonResultRequest(Dictionary<string, string> timestamps)
        {
            // The timestamps dictionary is stored by reference, so changes the caller makes before
            // CollectPostArgs runs are sent.
            _postData = new GetLessonResultPostData
            {
                LessonTimestamps = timestamps
            };
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>
            {
                {
                    "getLessonResults", Json.SerializeToString(_postData)
                }
            };
        }

        private class GetLessonResultPostData
        {
            /// <summary>
            /// Because of this attribute the payload is {"getLessonResults":{key:timestamp,...}},
            /// so the key appears as the form field name and again inside the JSON.
            /// </summary>
            [JsonProperty("getLessonResults")]
            public Dictionary<string, string> LessonTimestamps = new Dictionary<string, string>();
        }
    }
}
