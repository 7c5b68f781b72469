/*
 * Maps string keys to UserOutroJson results; lessonResults is Required.Always, so a reply without
 * it fails to deserialize.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class GetLessonResultResponse : DataResponse
    {
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, UserOutroJson> lessonResults;
    }
}
