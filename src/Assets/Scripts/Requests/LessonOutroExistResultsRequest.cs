/*
 * Posts a list of lesson ids to ask which of them have outro results. The ids go into a nested
 * Data object, which serializes as {"getLessonOutroExistResult":{"ids":[...]}} under a form key of
 * the same name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class LessonOutroExistResultsRequest : SyncRequest<LessonOutroExistResultsResponse>
    {
        private readonly LessonOutroExistResultsPostData _postData;

        public LessonOutroExistResultsRequest(List<string> lessonIDs)
        {
            _postData = new LessonOutroExistResultsPostData();
            // The caller's list is stored by reference, so it is read when CollectPostArgs
            // serializes it, not at construction.
            _postData.data.lessonIds = lessonIDs;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            return new Dictionary<string, string>
            {
                {
                    "getLessonOutroExistResult", Json.SerializeToString(_postData)
                }
            };
        }

        private class LessonOutroExistResultsPostData
        {
            [JsonProperty("getLessonOutroExistResult")]
            public Data data = new Data();

            public class Data
            {
                /// <summary>
                /// Sent as "ids" rather than under the C# field name.
                /// </summary>
                [JsonProperty("ids")]
                public List<string> lessonIds;
            }
        }
    }
}
