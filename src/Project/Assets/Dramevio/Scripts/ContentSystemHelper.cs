/*
 * Editor tools, run from this component's context menu, that reshape a week/day hierarchy under
 * this object and copy object names into TopicNode and LessonNode ID fields. RemoveDays and
 * AddTopicComponents walk exactly two levels of children; the rename and bind methods search all
 * descendants. Running the renames before the binds makes the IDs take the trimmed names.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dramevio.PreSchool.AssetBundler
{
    [ExecuteInEditMode]
    public class ContentSystemHelper : MonoBehaviour
    {
        [ContextMenu("Remove Days")]
        public void RemoveDays()
        {
            // A day's child named "1" to "5" has its children moved up into the day, and is then
            // deleted.
            for (int iWeek = 0; iWeek < transform.childCount; iWeek++)
            {
                Transform weekNode = transform.GetChild(iWeek);

                for (int iDay = 0; iDay < weekNode.childCount; iDay++)
                {
                    Transform dayNode = weekNode.GetChild(iDay);

                    List<Transform> ignoreNodes = new List<Transform>();

                    // childCount is re-read on each pass, so children moved into the day are
                    // appended and visited too; a moved child named "1" to "5" is flattened in
                    // turn.
                    for (int iTopic = 0; iTopic < dayNode.childCount; iTopic++)
                    {
                        Transform topicNode = dayNode.GetChild(iTopic);
                        if (topicNode.name == "1" || topicNode.name == "2" || topicNode.name == "3" || topicNode.name == "4" || topicNode.name == "5")
                        {
                            ignoreNodes.Add(topicNode);
                            while (topicNode.childCount > 0)
                            {
                                topicNode.GetChild(0).SetParent(dayNode);
                            }
                        }
                    }

                    // Deletion waits until the scan ends so that removing siblings does not shift
                    // the indices still being walked.
                    foreach (Transform ignoreNode in ignoreNodes)
                    {
                        DestroyImmediate(ignoreNode.gameObject);
                    }
                }
            }
        }

        [ContextMenu("Add Topic Node Components")]
        public void AddTopicComponents()
        {
            for (int iWeek = 0; iWeek < transform.childCount; iWeek++)
            {
                Transform weekNode = transform.GetChild(iWeek);

                for (int iDay = 0; iDay < weekNode.childCount; iDay++)
                {
                    Transform dayNode = weekNode.GetChild(iDay);

                    // Each run adds another TopicNode to every day, whether or not it already has
                    // one.
                    dayNode.gameObject.AddComponent<TopicNode>();
                }
            }
        }

        [ContextMenu("Rename Topics")]
        public void RenameTopics()
        {
            // By default only active objects are found, so inactive branches keep their names.
            TopicNode[] topicNodes = GetComponentsInChildren<TopicNode>();
            for (int i = 0; i < topicNodes.Length; i++)
            {
                int index = topicNodes[i].name.IndexOf("_");
                // Cuts at the first underscore: "12_Colors" becomes "12". Names with no
                // underscore, or starting with one, are left unchanged.
                if (index > 0)
                {
                    topicNodes[i].name = topicNodes[i].name.Substring(0, index);
                }
            }
        }

        [ContextMenu("Rename Lesons")]
        public void RenameLessons()
        {
            LessonNode[] lessonNodes = GetComponentsInChildren<LessonNode>();
            for (int i = 0; i < lessonNodes.Length; i++)
            {
                int index = lessonNodes[i].name.IndexOf("_");
                if (index > 0)
                {
                    lessonNodes[i].name = lessonNodes[i].name.Substring(0, index);
                }
            }
        }

        [ContextMenu("Bind Topic Ids")]
        public void BindTopicIds()
        {
            TopicNode[] topicNodes = GetComponentsInChildren<TopicNode>();
            for (int i = 0; i < topicNodes.Length; i++)
            {
                // The existing topicID is always overwritten.
                topicNodes[i].topicID = topicNodes[i].name;
            }
        }

        [ContextMenu("Bind Lesson Ids")]
        public void BindLessonIds()
        {
            LessonNode[] lessonNodes = GetComponentsInChildren<LessonNode>();
            for (int i = 0; i < lessonNodes.Length; i++)
            {
                // Unlike topics, an ID that is already set is kept; only null or empty IDs take
                // the name.
                if (string.IsNullOrEmpty(lessonNodes[i].lessonID))
                {
                    lessonNodes[i].lessonID = lessonNodes[i].name;
                }
            }
        }
    }
}
