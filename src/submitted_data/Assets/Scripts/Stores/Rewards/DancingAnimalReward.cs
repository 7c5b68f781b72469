/*
 * Serializable reward type that adds no members to UnlockableReward.
 */
using System;
using Dramevio.PreSchool;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.PreSchool
{
    [Serializable]
    public class DancingAnimalReward : UnlockableReward
    {
    }
}
