/*
 * Holds the fox's named phrase sets, read from the JSON text asset foxPhrases in Resources.
 * Newtonsoft fills the three lists of single, ordered and random sets and uses type names to
 * restore each subclass. UpdateCache then indexes every set by name, so the indexer can hand out
 * an endless enumerator of phrases. Instance loads the file on first use and keeps the result;
 * Save writes the current lists back to the matching asset path.
 */
namespace Dramevio.PreSchool
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using global::Preschool.Utils.EndlessEnumerator;
    using UnityEngine;
    using Newtonsoft.Json;

    public class FoxPhrasesDictionary
    {
        /// <summary>
        /// Base set names; FoxController adds the postfixes below to reach the scene or zoom
        /// variant.
        /// </summary>
        public const string PhraseSetSuccess = "Success";
        public const string PhraseSetFail = "Fail";
        public const string PhraseWhereIs = "WhereIs";

        public const string FileName = "foxPhrases";

        public const string StateInScenePostfix = "_InScene";
        public const string StateInZoomPostfix = "_InZoom";

        private static FoxPhrasesDictionary _instance;

        /// <summary>
        /// One spoken line: the name of an audio clip in Resources, an optional animator bool name
        /// and a localization key.
        /// </summary>
        public class Phrase
        {
            public string LocalizationKey;
            public string SoundName;
            public string AnimationName;

            public override string ToString()
            {
                return $"Phrase ( LocalizationKey {LocalizationKey}, SoundName {SoundName}, AnimationName{AnimationName})";
            }
        }

        /// <summary>
        /// The inherited Name set here is also the key under which the set is cached.
        /// </summary>
        public class SingleFoxPhraseSet : SingleItemEndlessEnumerator<Phrase>
        {
            public SingleFoxPhraseSet(string name, Phrase item)
                : base(item)
            {
                Name = name;
            }

            public override string ToString()
            {
                return $"SingleFoxPhraseSet: {Name} ( {Item} ) ";
            }
        }

        public class OrderedFoxPhraseSet : OrderedEndlessEnumerator<Phrase>
        {
            public OrderedFoxPhraseSet(string name, Phrase[] items) : base(items)
            {
                Name = name;
            }

            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.AppendLine($"OrderedFoxPhraseSet: {Name}");
                foreach (var item in Items)
                {
                    builder.AppendLine($"{item}");
                }

                return builder.ToString();
            }
        }

        public class RandomFoxPhraseSet : RandomEndlessEnumerator<Phrase>
        {
            public RandomFoxPhraseSet(string name, Phrase[] items) : base(items)
            {
                Name = name;
            }

            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.AppendLine($"RandomFoxPhraseSet: {Name}");
                foreach (var item in Items)
                {
                    builder.AppendLine($"{item}");
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Index from name to set used by the indexer. Only UpdateCache fills it, so it must be
        /// rebuilt after the lists change.
        /// </summary>
        private readonly Dictionary<string, EndlessEnumerator<Phrase>> _cache = new Dictionary<string, EndlessEnumerator<Phrase>>();

        /// <summary>
        /// Newtonsoft uses this public parameterless constructor and then assigns the list
        /// properties.
        /// </summary>
        public FoxPhrasesDictionary()
        {
        }

        public FoxPhrasesDictionary(List<SingleFoxPhraseSet> single, List<OrderedFoxPhraseSet> ordered, List<RandomFoxPhraseSet> random)
        {
            SinglePhrases = single;
            OrderedPhrases = ordered;
            RandomPhrases = random;
        }

        public List<SingleFoxPhraseSet> SinglePhrases { get; set; }
        public List<OrderedFoxPhraseSet> OrderedPhrases { get; set; }
        public List<RandomFoxPhraseSet> RandomPhrases { get; set; }

        public static FoxPhrasesDictionary Instance => _instance ?? (_instance = Load());

        /// <summary>
        /// Single sets are added first, then ordered, then random, so on a name clash the earlier
        /// kind wins and the later one is only logged.
        /// </summary>
        public void UpdateCache()
        {
            _cache.Clear();

            AddoCahche(SinglePhrases);
            AddoCahche(OrderedPhrases);
            AddoCahche(RandomPhrases);
        }

        /// <summary>
        /// Keeps the first set seen for each name. Iterating a null list throws, so all three lists
        /// must be present.
        /// </summary>
        private void AddoCahche<T>(IEnumerable<T> list) where T: EndlessEnumerator<Phrase>
        {
            foreach (var phraseSet in list)
            {
                if (!_cache.ContainsKey(phraseSet.Name))
                {
                    _cache.Add(phraseSet.Name, phraseSet);
                }
                else
                {
                    Debug.LogErrorFormat("FoxPhrasesDictionary contains duplicate for key {0}", phraseSet.Name);
                }
            }
        }

        /// <summary>
        /// Copy of the keys taken at call time.
        /// </summary>
        public List<string> PhraseNames => _cache.Keys.ToList();

        /// <summary>
        /// A missing name logs an error and returns null.
        /// </summary>
        public EndlessEnumerator<Phrase> this[string index]
        {
            get
            {
                EndlessEnumerator<Phrase> set = null;
                if (!_cache.TryGetValue(index, out set))
                {
                    Debug.LogErrorFormat("Fox phrase dictionary has no '{0}' key", index);
                }

                return set;
            }
        }

        #region serialization part

        /// <summary>
        /// TypeNameHandling.Auto reads back the $type entries that Save writes, so each set comes
        /// back as its proper subclass. A missing asset logs an error first.
        /// </summary>
        public static FoxPhrasesDictionary Load()
        {
            var res = Resources.Load<TextAsset>(FileName);

            if (res == null)
            {
                Debug.LogError("Can't find resource file for foxPhrases");
            }

            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };
            var data = JsonConvert.DeserializeObject<FoxPhrasesDictionary>(res.text, settings);
            data.UpdateCache();
            return data;
        }

        /// <summary>
        /// Writes indented JSON under Application.dataPath to Resources/foxPhrases.json and skips
        /// null fields. The file name matches FileName, so Load finds it again.
        /// </summary>
        public void Save()
        {
            var settings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.Auto };
            var serializer = JsonSerializer.Create(settings);
            var path = Application.dataPath + "/Resources/foxPhrases.json";
            using (var sw = new StreamWriter(path))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                writer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Logs every set through its ToString, single sets first, then ordered, then random.
        /// </summary>
        public void Dump()
        {
            foreach (var phraseSet in SinglePhrases)
            {
                Debug.Log(phraseSet);
            }

            foreach (var phraseSet in OrderedPhrases)
            {
                Debug.Log(phraseSet);
            }

            foreach (var phraseSet in RandomPhrases)
            {
                Debug.Log(phraseSet);
            }
        }
        #endregion
    }
}
