using System;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class CartoonAlphabetReward : VideoReward
    {
    }
}
