/*
 * Keeps the reward catalogue, grouped under string keys, together with each user's progress on it,
 * as a lazily built singleton. Load reads the catalogue from a JSON resource. LoadProgress then
 * overlays the current user's saved Unlocked and IsNew states and new-mark flags from PlayerPrefs.
 * Sorted key order defines topic numbering and the order of every typed query. Unlock methods and
 * mark setters change state and call SaveProgress, which writes the whole object back under the
 * per-user key; Clear drops the singleton so the next access reloads.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.Utils;
using Dramevio.Core;
using Dramevio.PreSchool.Model;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;
namespace Dramevio.PreSchool
{
    public class UnlockableRewards
    {
        private const string BasePrefsKey = "UnlockableRewards";
        /// <summary>
        /// Built from the current UserID on every access, so each user's progress is stored
        /// separately, and a change of user takes effect on the next save or load.
        /// </summary>
        private string PrefsKey { get { return "UnlockableRewards_" + AppSettings.Instance.AuthSettings.UserID; } }
        public const string REWARDS_FILE_NAME = "UnlockableRewards";

        private static UnlockableRewards _instance;

        /// <summary>
        /// Maps a group key to its rewards. The field is private but marked for JSON, so it is
        /// filled from the catalogue resource and also written into saved progress.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private Dictionary<string, List<UnlockableReward>> _rewardsDict = new Dictionary<string, List<UnlockableReward>>();

        public static UnlockableRewards Instance
        {
            // First access runs Load. After Clear, the next access builds a fresh instance from
            // the resource and the then-current user's progress.
            get { return _instance ?? (_instance = Load()); }
        }
        /// <summary>
        /// Resets the shared singleton, not just this object; references held elsewhere keep
        /// pointing at the old instance.
        /// </summary>
        public void Clear()
        {
            _instance = null;
        }

        /// <summary>
        /// Scans groups in dictionary order, not sorted order, and returns the first reward for the
        /// lesson that passes the filter, or null. With onlyDownloadable false any match counts;
        /// with true only Downloadable ones do.
        /// </summary>
        public UnlockableReward GetRewardsForLesson(string lessonId, bool onlyDownloadable = false)
        {
            foreach (var key in _rewardsDict.Keys)
            {
                foreach (var rew in _rewardsDict[key])
                {
                    if (rew.LessonId == lessonId)
                    {
                        if (!onlyDownloadable || onlyDownloadable && rew.Downloadable)
                        {
                            return rew;
                        }
                    }
                    
                }
            }
            return null;
        }

        /// <summary>
        /// Lazy iterator that runs only when enumerated. It yields unlocked rewards of type T group
        /// by group in sorted key order, keeping list order inside each group.
        /// </summary>
        public IEnumerable<T> GetUnlockedReward<T>() where T: UnlockableReward
        {
            List<string> sortedKeys = GetSortedKeys();
            foreach (string key in sortedKeys)
            {
                foreach (UnlockableReward rew in _rewardsDict[key])
                {
                    if (rew is T && rew.Unlocked)
                    {
                        yield return rew as T;
                    }
                }
            }
        }

        /// <summary>
        /// Same ordering as GetUnlockedReward but without the Unlocked filter; NumberOfReward and
        /// NumberOfNew count positions in this sequence.
        /// </summary>
        public IEnumerable<T> GetReward<T>() where T : UnlockableReward
        {
            List<string> sortedKeys = GetSortedKeys();
            foreach (string key in sortedKeys)
            {
                foreach (UnlockableReward rew in _rewardsDict[key])
                {
                    if (rew is T)
                    {
                        yield return rew as T;
                    }
                }
            }
        }
        
        /// <summary>
        /// Yields the same sequence as GetReward; the lookup helpers below use it.
        /// </summary>
        IEnumerable<T> GetNextReward<T>() where T : UnlockableReward
        {
            List<string> sortedKeys = GetSortedKeys();
            foreach (string key in sortedKeys)
            {
                foreach (UnlockableReward reward in _rewardsDict[key])
                {
                    if (reward is T)
                    {
                        yield return reward as T;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first VideoReward whose Content equals id, or null.
        /// </summary>
        public VideoReward GetCartoon(string id)
        {
            return GetNextReward<VideoReward>().FirstOrDefault(rew => rew.Content == id);
        }

        /// <summary>
        /// Walks every reward in sorted order and returns the first one of type T still marked new,
        /// or null; GetLastUnlock returns the last such one.
        /// </summary>
        public T GetFirstUnlock<T>() where T : UnlockableReward
        {
            return GetNextReward<UnlockableReward>().FirstOrDefault(rew => rew is T && rew.IsNew) as T;
        }

        public T GetLastUnlock<T>() where T : UnlockableReward
        {
            return GetNextReward<UnlockableReward>().LastOrDefault(rew => rew is T && rew.IsNew) as T;
        }
        public FoodReward GetFood(string id)
        {
            return GetNextReward<FoodReward>().FirstOrDefault(rew => rew.Content == id);
        }

        /// <summary>
        /// The general mark is raised before the lookup, so a lesson with no reward leaves it true
        /// in memory but unsaved. For a found reward, its type picks which section mark is raised;
        /// a StarsPackReward puts the general mark back to its earlier value. The result is then
        /// saved.
        /// </summary>
        public void UnlockRewardForLesson(string lessonId)
        {
            bool oldState = _showGeneralNewMark; 
            _showGeneralNewMark = true;
            var rew = GetRewardsForLesson(lessonId, false);
            if (rew == null)
            {
                return;
            }
            rew.Unlocked = true;
            rew.SetRewardIsNew(true, true);

            if (rew is CartoonAlphabetReward)
            {
                _showGeneralNewTCartoonsAlphMark = true;
            }

            else if (rew is CartoonFoxReward)
            {
                _showGeneralNewTCartoonsFoxMark = true;
            }

            else if (rew is FoodReward)
            {
                _showGeneralNewTFoodMark = true;
            }

            else if(rew is StarsPackReward)
            {
                _showGeneralNewMark = oldState;
            }

            SaveProgress();
        }

        /// <summary>
        /// topicNumber is 1-based into the sorted keys. With keys {"a","b","c"}, 2 gives the list
        /// under "b", while 0 or 4 give a new empty list. The stored list itself is returned, so
        /// edits to it change the catalogue.
        /// </summary>
        public List<UnlockableReward> GetRewardsForTopic(int topicNumber)
        {
            List<string> keys = GetSortedKeys();
            return topicNumber > 0 && topicNumber <= keys.Count ? _rewardsDict[keys[topicNumber - 1]] : new List<UnlockableReward>();
        }

        public void UnlockRewardsForTopic(int topicNumber)
        {
            // Every reward in the topic is unlocked and marked new, then saved once; an
            // out-of-range topic still triggers a save.
            foreach (var rew in GetRewardsForTopic(topicNumber))
            {
                rew.Unlocked = true;
                rew.SetRewardIsNew(true, true);
            }
            SaveProgress();
        }

        /// <summary>
        /// True only when lessonId is the final entry in its topic's lesson list; an unknown lesson
        /// or topic gives false.
        /// </summary>
        public bool CheckIfLastLesson(string lessonId)
        {
            MapTopicModel topic = App.Instance.MapModel.GetTopicByLessonId(lessonId);
            if(topic == null) return false;
            List<string> lessonsInTopic = App.Instance.MapModel.GetLessonsForTopic(topic.Id);
            // Contains guards the empty list, where IndexOf's -1 would equal Count - 1.
            return lessonsInTopic.Contains(lessonId) && lessonsInTopic.IndexOf(lessonId) == lessonsInTopic.Count - 1;
        }

        /// <summary>
        /// Copies each map lesson's isPassed onto its reward, which can lock a reward again. IsNew
        /// and the marks are untouched, and nothing is saved here.
        /// </summary>
        public void ValidateUnlockedRewards()
        {
            List<TopicLesson> allLessons = App.Instance.MapModel.GetLessons().ToList();
            foreach (var lesson in allLessons)
            {
                var reward = GetRewardsForLesson(lesson.Id, false);
                if (reward != null)
                {
                    reward.Unlocked = lesson.isPassed;
                }
            }
        }

        public bool HasNewRewards<T>() where T : UnlockableReward
        {
            // Checks every group in any order; any reward of type T with IsNew set makes the
            // result true.
            var listRewards = _rewardsDict.Keys.SelectMany(key => _rewardsDict[key]);
            return listRewards.Any(reward => reward is T && reward.IsNew);
        }
        
        /// <summary>
        /// Returns the zero-based position of reward among rewards of type T in sorted order,
        /// compared by reference; if the reward is absent, the result equals the number of such
        /// rewards. With T rewards [a,b,c], b gives 1 and a missing reward gives 3.
        /// </summary>
        public int NumberOfReward<T>(T reward) where T: UnlockableReward
        {
            int i = 0;
            foreach (var r in GetReward<T>())
            {
                if(r == reward)
                    break;
                i++;
            }

            return i;
        }

        /// <summary>
        /// Returns the zero-based position of the first new reward of type T; when none is new, it
        /// returns the count of T rewards.
        /// </summary>
        public int NumberOfNew<T>() where T : UnlockableReward
        {
            int i = 0;
            foreach (var r in GetReward<T>())
            {
                if (r.IsNew)
                    break;
                i++;
            }

            return i;

        }

        [JsonIgnore]
        public bool HasUnlockedRewards
        {
            // True once any reward of any type is unlocked. JsonIgnore keeps this and the other
            // computed properties out of the saved JSON.
            get
            {
                int result = 0;
                foreach (UnlockableReward rew in GetUnlockedReward<UnlockableReward>())
                {
                    result++;
                }
                return result > 0;
            }
        }

        [JsonIgnore]
        public bool HasNewCartoonsFox { get { return HasNewRewards<CartoonFoxReward>(); } }
        [JsonIgnore]
        public bool HasNewFood { get { return HasNewRewards<FoodReward>(); } }
        [JsonIgnore]
        public bool HasNewCartoonsAlphabet { get { return HasNewRewards<CartoonAlphabetReward>(); } }
        [JsonIgnore]
        public bool HasNew { get { return HasNewRewards<UnlockableReward>(); } }

        /// <summary>
        /// These flags are serialized so LoadProgress can restore them; the public wrappers below
        /// save on every set.
        /// </summary>
        [JsonProperty]
        private bool _showGeneralNewMark = false;
        [JsonProperty]
        private bool _showGeneralNewTFoodMark = false;
        [JsonProperty]
        private bool _showGeneralNewTCartoonsFoxMark = false;
        [JsonProperty]
        private bool _showGeneralNewTCartoonsAlphMark = false;
        [JsonProperty]
        private bool _showGeneralNewTCartoonsPhonemeMark = false;

        [JsonIgnore]
        public bool ShowGeneralNewMark
        {
            get { return _showGeneralNewMark; }
            // Every assignment writes the whole object to PlayerPrefs, so setting several marks
            // means several saves.
            set
            {
                _showGeneralNewMark = value;
                SaveProgress();
            }
        }

        [JsonIgnore]
        public bool ShowGeneralNewTFoodMark
        {
            get { return _showGeneralNewTFoodMark; }
            set
            {
                _showGeneralNewTFoodMark = value;
                SaveProgress();
            }
        }

        [JsonIgnore]
        public bool ShowGeneralNewTCartoonsFoxMark
        {
            get { return _showGeneralNewTCartoonsFoxMark; }
            set
            {
                _showGeneralNewTCartoonsFoxMark = value;
                SaveProgress();
            }
        }

        [JsonIgnore]
        public bool ShowGeneralNewTCartoonsAlphMark
        {
            get { return _showGeneralNewTCartoonsAlphMark; }
            set
            {
                _showGeneralNewTCartoonsAlphMark = value;
                SaveProgress();
            }
        }

        [JsonIgnore]
        public bool ShowGeneralNewTCartoonsPhonemeMark
        {
            get { return _showGeneralNewTCartoonsPhonemeMark; }
            set
            {
                _showGeneralNewTCartoonsPhonemeMark = value;
                SaveProgress();
            }
        }
        
        /// <summary>
        /// Serializes the entire object, catalogue and marks included, under the per-user key;
        /// PlayerPrefs.Save then flushes it to disk at once.
        /// </summary>
        public void SaveProgress()
        {
            string serializedProgress = Json.SerializeDynamicToString(this, true);
            PlayerPrefs.SetString(PrefsKey, serializedProgress);
            PlayerPrefs.Save();
        }
        
        private static UnlockableRewards Load()
        {
            // When the resource is missing, an empty instance is returned and no saved progress is
            // applied.
            var rewardsConfigFile = Resources.Load<TextAsset>(REWARDS_FILE_NAME);
            if (rewardsConfigFile == null)
            {
                Debug.LogError("Can't find resource file for foxPhrases");
                return new UnlockableRewards();
            }
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
            // TypeNameHandling.Auto lets the JSON name concrete reward types, so lists typed as
            // UnlockableReward can hold subclasses such as FoodReward.
            serializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            UnlockableRewards rewards = JsonConvert.DeserializeObject<UnlockableRewards>(rewardsConfigFile.text, serializerSettings);
            // Progress is merged only after the catalogue exists, because the merge updates those
            // reward objects in place.
            rewards.LoadProgress();
            return rewards;
        }
        
        private List<string> GetSortedKeys()
        {
            // Returns a sorted copy. Keys compare as strings, so "t10" sorts before "t2", and
            // topic numbers follow that order.
            List<string> keys = new List<string>(_rewardsDict.Keys);
            keys.Sort();
            return keys;
        }

        private void LoadProgress()
        {
            string serializedProgress = PlayerPrefs.GetString(PrefsKey, string.Empty);
            // With no saved string, the catalogue defaults stay. Otherwise the saved copy is used
            // only for its states: reward states are merged and all five marks are overwritten.
            if (!string.IsNullOrEmpty(serializedProgress))
            {
                UnlockableRewards unlockedRewards = Json.DeserializeDynamicFromString<UnlockableRewards>(serializedProgress); 
                ApllyDataFromSaved<UnlockableReward>(_rewardsDict, unlockedRewards._rewardsDict);
                _showGeneralNewMark = unlockedRewards._showGeneralNewMark;
                _showGeneralNewTCartoonsAlphMark = unlockedRewards._showGeneralNewTCartoonsAlphMark;
                _showGeneralNewTCartoonsFoxMark = unlockedRewards._showGeneralNewTCartoonsFoxMark;
                _showGeneralNewTCartoonsPhonemeMark = unlockedRewards._showGeneralNewTCartoonsPhonemeMark;
                _showGeneralNewTFoodMark = unlockedRewards._showGeneralNewTFoodMark;
            }
        }
        
        private void ApllyDataFromSaved<T>(Dictionary<string, List<T>> active, Dictionary<string, List<T>> saved) where T : UnlockableReward
        {
            // Only keys present in both dictionaries are merged. Within a key, saved rewards are
            // matched to catalogue rewards by Content, and each match takes the saved Unlocked and
            // IsNew values. Catalogue rewards with no saved match keep their defaults, and saved
            // rewards missing from the catalogue are dropped.
            foreach (string key in saved.Keys)
            {
                if (active.ContainsKey(key))
                {
                    foreach (T rewardSaved in saved[key])
                    {
                        foreach (T rewardActive in active[key])
                        {
                            if (rewardActive.Content == rewardSaved.Content)
                            {
                                rewardActive.Unlocked = rewardSaved.Unlocked;
                                rewardActive.SetRewardIsNew(rewardSaved.IsNew, false);
                            }
                        }
                    }
                }

            }
        }
    }
}
