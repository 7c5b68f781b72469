/*
 * Holds one blocker entry: a package and topic id, a start and an end time, and whether the user
 * has seen the awakening screen. Json.NET serializes the private fields marked JsonProperty, while
 * the public getters are JsonIgnore. The stored keys are therefore the underscored field names.
 * Only the seen flag can change after construction, and assigning it saves ProgressBlocker.
 */
using UnityEngine;
using Newtonsoft.Json;
namespace Dramevio.PreSchool.Blocker
{
    public class BlockerElement
    {
        /// <summary>
        /// Renaming any of these fields changes its JSON key, so previously saved data would no
        /// longer fill it.
        /// </summary>
        [JsonProperty]
        private string _packageId;
        [JsonProperty]
        private string _topicId;
        [JsonProperty]
        private long _startTime;
        [JsonProperty]
        private long _endTime;

        [JsonProperty]
        private bool _isAwakingSeenByUser;

        /// <summary>
        /// Stores the values as given, without any checks.
        /// </summary>
        public BlockerElement(string packageId, string topicId, long startTime, long endTime, bool isAwakingSeenByUser)
        {
            _packageId = packageId;
            _topicId = topicId;
            _startTime = startTime;
            _endTime = endTime;
            _isAwakingSeenByUser = isAwakingSeenByUser;
        }

        [JsonIgnore]
        public string PackageId
        {
            get
            {
                return _packageId;
            }
        }

        [JsonIgnore]
        public string TopicId
        {
            get
            {
                return _topicId;
            }
        }

        [JsonIgnore]
        public long StartTime
        {
            get
            {
                return _startTime;
            }
        }

        [JsonIgnore]
        public long EndTime
        {
            get
            {
                return _endTime;
            }
        }

        [JsonIgnore]
        public bool IsAwakingSeenByUser
        {
            get
            {
                return _isAwakingSeenByUser;
            }
            set
            {
                // The field is assigned before Save, so the save includes the new value. Save runs
                // even when the value is unchanged.
                _isAwakingSeenByUser = value;
                ProgressBlocker.Instance.Save();//Save every time when user view a topic's awakening screen
            }
        }
    }
}
