/*
 * Serialized topic ID with a list of AssetNodes; it has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    public class OldTopicNode : MonoBehaviour
    {
        public List<AssetNode> nodes;
        public string topicID = string.Empty;
    }
}
