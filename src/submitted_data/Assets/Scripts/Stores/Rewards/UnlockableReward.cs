using System;
using Newtonsoft.Json;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class UnlockableReward
    {
        [JsonProperty]
        public string LessonId;
        [JsonProperty]
        public string Content;
        [JsonProperty]
        public bool Unlocked;
        [JsonProperty]
        public bool Downloadable;
        [JsonProperty]
        public string ThumbnailSpriteAtlas;
        [JsonProperty]
        public string ThumbnailSpriteName;
        [JsonProperty]
        public bool IsNew { get; private set; }

        public void SetRewardIsNew(bool isNew, bool forceUpdate = false)
        {
            if (forceUpdate || Unlocked)
                IsNew = isNew;
        }
    }
}
