/*
 * Holds the topic icon textures, grouped by package, in a ScriptableObject asset. The asset loads
 * lazily from Resources under the name "MapIconsData". Topic lookup searches the packages in list
 * order and returns the first topic whose ID matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class MapIconsData : ScriptableObject
    {
        [Serializable]
        public class PackageData
        {
            [SerializeField]
            private string _packageID;

            [SerializeField]
            private List<TopicData> _topicsData;

            public TopicData GetTopicData(string topicID)
            {
                // Returns null when no topic in this package has the given ID.
                return _topicsData.Find(topic => topic.TopicId == topicID);
            }
        }

        [Serializable]
        public class TopicData
        {
            [SerializeField]
            private string _topicID;

            [SerializeField]
            private Texture _topicIcon;

            public string TopicId
            {
                get { return _topicID; }
            }

            public Texture TopicIcon
            {
                get { return _topicIcon; }
            }
        }

        private static MapIconsData _instance;

        [SerializeField]
        private List<PackageData> _packagesData = new List<PackageData>();

        public static MapIconsData Instance
        {
            get
            {
                // Loaded on first access and cached. If the asset is missing, the Resources.Load
                // result is null, and a later access tries the load again.
                if (_instance == null)
                {
                    _instance = Resources.Load<MapIconsData>("MapIconsData");
                }
                return _instance;
            }
        }

        /// <summary>
        /// The first package with a match wins, so a topic ID that appears in several packages
        /// resolves to the earliest one. The method returns null when no package has it.
        /// </summary>
        public TopicData GetTopicData(string topicID)
        {
            foreach (var data in _packagesData)
            {
                var result = data.GetTopicData(topicID);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
