/*
 * Maps string keys to a bool existence flag; the map is Required.Always, so a missing key fails
 * deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class LessonOutroExistResultsResponse : DataResponse
    {
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, bool> lessonOutroExistResults;
    }
}
