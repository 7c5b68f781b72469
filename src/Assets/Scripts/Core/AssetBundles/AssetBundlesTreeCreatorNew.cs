/*
 * Reads a bundle layout that the scene builds as a hierarchy of LessonNode, MiniGameNode and
 * AssetNode components, and turns it into lists and per-lesson or per-minigame dictionaries of
 * assets. Every query searches the open scene with FindObjectsOfType, which returns only active
 * objects, so inactive nodes are left out. Lesson dictionaries use the nodes list that LessonNode
 * rebuilds from its children on enable, while minigame dictionaries use their list as serialized.
 * CheckAssetBundles logs lessons with no assets and nodes whose asset is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dramevio.PreSchool.AssetBundler
{
    public class AssetBundlesTreeCreatorNew : MonoBehaviour
    {
        /// <summary>
        /// Returns one entry per active AssetNode, AssetNodeMiniGame included, in no guaranteed
        /// order; an unset asset shows up as a null entry.
        /// </summary>
        public Object[] GetAssestList()
        {
            var objects = FindObjectsOfType<AssetNode>();
            return objects.Select(assetsNode => assetsNode.asset).ToArray();
        }

        public string[] GetAssetsToCopy()
        {
            var objects = FindObjectsOfType<AssetNode>();
            // Keeps only nodes flagged for StreamingAssets. Distinct works on names, so two nodes
            // pointing at same-named assets yield that name once.
            var filtered = from node in objects
                where node.needCopyToStreamingAssets
                select node.asset.name;
            filtered = filtered.Distinct();
            return filtered.ToArray();
        }

        public Dictionary<string, List<Object>> GetTopicsInfo()
        {
            LessonNode[] nodes = FindObjectsOfType<LessonNode>();
            Dictionary<string, List<Object>> results = new Dictionary<string, List<Object>>();
            foreach (LessonNode lessonNode in nodes)
            {
                List<Object> objectsInlesson = new List<Object>();
                foreach (AssetNode node in lessonNode.nodes)
                {
                    objectsInlesson.Add(node.asset);
                }
                // Keys are "lesson" plus the ID, so lesson ID 3 becomes "lesson3". A second
                // LessonNode with the same ID makes Add throw, and the ID is logged before the
                // exception goes on to the caller.
                try
                {
                    results.Add("lesson" + lessonNode.lessonID, objectsInlesson);
                }
                catch (ArgumentException e)
                {
                    Debug.LogError(lessonNode.lessonID);
                    throw e;
                }
            }
            return results;
        }

        public Dictionary<string, List<Object>> GetMiniGamesInfo()
        {
            MiniGameNode[] nodes = FindObjectsOfType<MiniGameNode>();
            Dictionary<string, List<Object>> results = new Dictionary<string, List<Object>>();
            foreach (MiniGameNode miniGameNode in nodes)
            {
                List<Object> objectsInlesson = new List<Object>();
                foreach (AssetNode node in miniGameNode.nodes)
                {
                    objectsInlesson.Add(node.asset);
                }
                // Keys are the raw minigame IDs; a duplicate ID throws ArgumentException with no
                // extra log.
                results.Add(miniGameNode.minigameID, objectsInlesson);
            }
            return results;
        }

        public void CheckAssetBundles()
        {
            LessonNode[] lessonNodes = FindObjectsOfType<LessonNode>();
            foreach (LessonNode lessonNode in lessonNodes)
            {
                // GetComponentInChildren also checks the lesson's own GameObject and finds only
                // active AssetNodes.
                if (lessonNode.gameObject.GetComponentInChildren<AssetNode>() == null)
                {
                    Debug.LogWarning("Not found asset bundle for lesson" + lessonNode.lessonID);
                }
            }
            AssetNode[] nodes = FindObjectsOfType<AssetNode>();
            foreach (var node in nodes)
            {
                if (node.asset == null)
                {
                    // GetComponentInParent starts at the node itself and walks upward to find the
                    // owning lesson for the message.
                    var lessonNode = node.transform.GetComponentInParent<LessonNode>();
                    Debug.LogError(string.Format("Lesson {0} missing asset bundle {1}", lessonNode.lessonID, node.name));
                }
            }
        }
    }
}
