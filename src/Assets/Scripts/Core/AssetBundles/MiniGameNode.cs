/*
 * Minigame grouping node; its nodes list is kept as serialized, not gathered from children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    public class MiniGameNode : MonoBehaviour
    {
        public List<AssetNode> nodes;
        public string minigameID = string.Empty;
    }
}
