/*
 * Video reward adding one JSON-serialized string field that defaults to null.
 */
using System;
using Dramevio.PreSchool;
using Newtonsoft.Json;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class JingleReward : VideoReward
    {
        [JsonProperty]
        public string SubtitlesLocalizedDictionary = null;
    }
}
