using System;
using Newtonsoft.Json;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class StarsPackReward : UnlockableReward
    {
        [JsonProperty]
        public int StarsCount;
    }
}
