using System;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class CartoonFoxReward : VideoReward
    {
    }
}
