/*
 * Serialized topic ID with a list of LessonNodes; it has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    public class TopicNode : MonoBehaviour
    {
        public List<LessonNode> nodes;
        public string topicID = string.Empty;
    }
}
