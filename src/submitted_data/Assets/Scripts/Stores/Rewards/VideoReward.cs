using System;
using Newtonsoft.Json;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class VideoReward : UnlockableReward
    {
        [JsonProperty]
        public string VideoURL;
        [JsonProperty]
        public int Price;
    }
}
