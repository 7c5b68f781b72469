using System;
using Newtonsoft.Json;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class FoodReward : UnlockableReward
    {
        [JsonProperty]
        public FoodsSettings.FoodTypes FoodType;
    }
}
