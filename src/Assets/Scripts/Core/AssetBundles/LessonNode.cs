/*
 * Lesson grouping node. On each enable, edit mode included, nodes is rebuilt from the active
 * AssetNodes on itself and its children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    [ExecuteInEditMode]
    public class LessonNode : MonoBehaviour
    {
        public List<AssetNode> nodes;
        public string lessonID = string.Empty;

        private void OnEnable()
        {
            nodes = new List<AssetNode>(GetComponentsInChildren<AssetNode>());
        }
    }
}
