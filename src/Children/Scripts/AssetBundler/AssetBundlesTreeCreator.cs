/*
 * Scans the active objects in the loaded scenes for node components and turns them into asset
 * lists. It returns every AssetNode's asset, the names of nodes flagged for copying to
 * StreamingAssets, and per-topic and per-minigame groupings built from each node's child list.
 * CheckAssetBundles only logs problems it finds in the same scene objects. Each getter rebuilds
 * its result from a fresh FindObjectsOfType call, so results follow the scene as it is at call
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    public class AssetBundlesTreeCreator : MonoBehaviour
    {
        private const string SAVE_FILE_NAME = "asset_info.json";


        [SerializeField] private AssetBundleData _assetsData = new AssetBundleData();

        private Dictionary<string, List<Object>> _topicsInfo = new Dictionary<string, List<Object>>();

        public Object[] GetAssestList()
        {
            var obj = GameObject.FindObjectsOfType<AssetNode>();
            // A node with no asset assigned contributes a null entry; nothing is filtered out.
            var list = obj.Select(assetsNode => assetsNode.asset).ToArray();
            return list;
        }

        public string[] GetAssetsToCopy()
        {
            var assetsBundlesToCopy = GameObject.FindObjectsOfType<AssetNode>();
            // Every flagged node needs an asset assigned, since its name is read directly.
            string[] names = assetsBundlesToCopy.Where(node => node.needCopyToStreamingAssets).Select(node => node.asset.name).ToArray();
            return names;
        }

        public Dictionary<string, List<Object>> GetTopicsInfo()
        {
            var topics = GameObject.FindObjectsOfType<OldTopicNode>();
            var topicInfo = new Dictionary<string, List<Object>>();
            foreach (var topic in topics)
            {
                var assets = new List<Object>();
                foreach (var assetNode in topic.nodes)
                {
                    assets.Add(assetNode.asset);
                }

                // Keys are "topic" followed by the id, so topicID 3 gives "topic3". Dictionary.Add
                // throws ArgumentException if two topics share an id.
                topicInfo.Add("topic" + topic.topicID, assets);
            }

            return topicInfo;
        }

        public Dictionary<string, List<Object>> GetMiniGamesInfo()
        {
            var topics = FindObjectsOfType<MiniGameNode>();
            var topicInfo = new Dictionary<string, List<Object>>();
            foreach (var topic in topics)
            {
                var assets = new List<Object>();
                foreach (var assetNode in topic.nodes)
                {
                    assets.Add(assetNode.asset);
                }

                // Keyed by minigameID as it stands, with no prefix; duplicate ids make Add throw.
                topicInfo.Add(topic.minigameID, assets);
            }

            return topicInfo;
        }

        public void CheckAssetBundles()
        {
            var topics = FindObjectsOfType<OldTopicNode>();

            foreach (var topic in topics)
            {
                // Searches the topic object and its active descendants at any depth.
                if (topic.gameObject.GetComponentInChildren<AssetNode>() == null)
                {
                    Debug.LogWarning("Not found asset bundle for topic" + topic.topicID);
                }
            }

            var nodes = FindObjectsOfType<AssetNode>();

            foreach (var node in nodes)
            {
                // A node without an asset is logged as an error, while a topic without any node
                // only gets a warning.
                if (node.asset == null)
                {
                    Debug.LogError("Not found asset bundle " + node.name);
                }
            }
        }

        [System.Serializable]
        class AssetBundleData
        {
            public int version;
            public int subversion;

            public Dictionary<string, List<string>> assets;
        }
    }
}
