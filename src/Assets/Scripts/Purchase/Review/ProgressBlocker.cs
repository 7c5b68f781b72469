using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Newtonsoft.Json;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool.Blocker
{
    public class ProgressBlocker
    {
        [JsonIgnore]
        static ProgressBlocker _instance = null;
        [JsonIgnore]
        long _lastServerTime;
        [JsonIgnore]
        public long LastServerTime { get {return _lastServerTime; } }

        [JsonProperty]
        public List<BlockerElement> _blockerData = new List<BlockerElement>();

        public long Duration { get; set; }

        public static ProgressBlocker Instance {
            get {
                return _instance ?? (_instance = Load());
            }
        }

        public void Init(List<ProgressBlockerStatusResponse.ProgressBlockerStatusRecord> receivedData, long lastServerTime) {
            List<BlockerElement> new_blocker_data = new List<BlockerElement>();

            foreach (var receivedBlocker in receivedData) {
                BlockerElement b = _blockerData.Find(s => s.PackageId == receivedBlocker.packageId.ToString() && s.TopicId == receivedBlocker.topicId.ToString());
                bool isSeenByUser = false;
                if (b != null) {
                    isSeenByUser = b.IsAwakingSeenByUser;
                }
                new_blocker_data.Add(new BlockerElement(receivedBlocker.packageId.ToString(), receivedBlocker.topicId.ToString(), receivedBlocker.startTimestamp, receivedBlocker.endTimestamp, isSeenByUser));
            }

            _blockerData = new_blocker_data;
            _lastServerTime = lastServerTime;
            Save();
        }

        private static string PrefsKey {
            get { return "ProgressBlocker" + AppSettings.Instance.AuthSettings.UserID; }
        }

        private static ProgressBlocker Load()
        {
            try
            {
                string savedBlocker = PlayerPrefs.GetString(PrefsKey, string.Empty);
                if (!string.IsNullOrEmpty(savedBlocker))
                {
                    return Dramevio.Common.Utils.Json.DeserializeFromString<ProgressBlocker>(savedBlocker);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return new ProgressBlocker();
        }

        public void Save()
        {
            string jsonSerializedData = Dramevio.Common.Utils.Json.SerializeToString(this, true);
            PlayerPrefs.SetString(PrefsKey, jsonSerializedData);
            PlayerPrefs.Save();
        }

        public void Clear() {
            _instance = null;
        }

        public bool TopicHasActiveBlocker(string topicId) {
            foreach (var x in _blockerData) {
                if (x.TopicId == topicId) {
                    return !x.IsAwakingSeenByUser;
                }
            }
            return false;
        }

        public void SetAwakingSeenByUser(string topicId) {
            foreach (var x in _blockerData) {
                if (x.TopicId == topicId) {
                    x.IsAwakingSeenByUser = true;
                    return;
                }
            }
        }

        public DateTime? BlockEndTime(string topicId) {
            foreach (var x in _blockerData) {
                if (x.TopicId == topicId) {
                    DateTime result = Timestamp.TimestampToTime(x.EndTime);
                    return result.ToLocalTime();
                }
            }
            return null;
        }
    }
}
