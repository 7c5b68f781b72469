/*
 * Posts one lesson id and expects that lesson's top results back. The id is placed in a nested
 * Data object, which produces {"getTopLessonResults":{"lessonId":id}} under a form key of the same
 * name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Utils;
using UnityEngine;

namespace Dramevio.Common.Requests.Remote
{
    public class GetTopLessonResultRequest : SyncRequest<GetTopLessonResultResponse>
    {
        private readonly GetTopLessonResultPostData _postData;

        public GetTopLessonResultRequest(string lessonID)
        {
            _postData = new GetTopLessonResultPostData();
            // data already exists through its field initializer, so lessonId can be set directly.
            _postData.data.lessonId = lessonID;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>
            {
                {
                    "getTopLessonResults", Json.SerializeToString(_postData)
                }
            };
        }

        private class GetTopLessonResultPostData
        {
            /// <summary>
            /// Renames the data field so the outer JSON key matches the form key.
            /// </summary>
            [JsonProperty("getTopLessonResults")]
            public Data data = new Data();

            public class Data
            {
                public string lessonId;
            }
        }
    }
}
