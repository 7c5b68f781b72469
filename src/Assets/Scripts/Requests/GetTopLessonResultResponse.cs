/*
 * Reads the top results for one lesson. lessonTopResults is Required.Always, so deserialization
 * fails if the key is missing. Each entry carries user details, points, maxpoints, rank, score,
 * audio references and an own flag, all taken as the server sends them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class GetTopLessonResultResponse : DataResponse
    {
        [JsonProperty(Required = Required.Always)]
        public List<LessonTopResult> lessonTopResults;

        public class LessonTopResult
        {
            public int    maxpoints;
            public string userId;
            public int    points;
            public string asrAudioBaseURL;
            public string photourl;
            public string name;
            public string audio;
            public List<string> audios;
            public int    rank;
            public int    score;
            public bool   own;
        }
    }
}
