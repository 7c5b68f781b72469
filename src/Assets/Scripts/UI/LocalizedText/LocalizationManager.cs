using System.Collections.Generic;
using Dramevio.Core;

namespace Dramevio.Common.Localization
{
    /// <summary>String tables by language and dictionary id; the current set is what GetString reads.</summary>
    public class LocalizationManager : UnitySingleton<LocalizationManager>
    {
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> _dictionaries = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        private readonly List<string> _currentSet = new List<string>();

        public string CurrentLanguage
        {
            get { return AppSettings.Instance.UserSettings.Language.ToString(); }
        }

        public static string GetString(string dictionaryId, string key)
        {
            return Instance.GetLocalizedString(dictionaryId, key);
        }

        public static string GetString(string key)
        {
            foreach (string dictionaryId in Instance._currentSet)
            {
                Dictionary<string, string> strings = Instance.GetLocalizedDictionary(dictionaryId, Instance.CurrentLanguage);
                if (strings != null && strings.ContainsKey(key))
                    return strings[key];
            }
            return key;
        }

        /// <summary>The string of the current language, or the key itself when it is missing.</summary>
        public string GetLocalizedString(string dictionaryId, string key)
        {
            Dictionary<string, string> strings = GetLocalizedDictionary(dictionaryId, CurrentLanguage);
            string value;
            return key != null && strings != null && strings.TryGetValue(key, out value) ? value : key;
        }

        public Dictionary<string, string> GetLocalizedDictionary(string dictionaryId, string language)
        {
            Dictionary<string, Dictionary<string, string>> byId;
            Dictionary<string, string> strings;
            return _dictionaries.TryGetValue(language, out byId) && byId.TryGetValue(dictionaryId, out strings) ? strings : null;
        }

        /// <summary>Stores a dictionary of a language: replaces it, or adds its strings to the one held.</summary>
        public void UpdateDictionary(string language, string dictionaryId, Dictionary<string, string> strings, bool replace)
        {
            if (!_dictionaries.ContainsKey(language))
                _dictionaries[language] = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> held = GetLocalizedDictionary(dictionaryId, language);
            if (replace || held == null)
            {
                _dictionaries[language][dictionaryId] = new Dictionary<string, string>(strings ?? new Dictionary<string, string>());
                return;
            }
            foreach (KeyValuePair<string, string> pair in strings ?? new Dictionary<string, string>())
                held[pair.Key] = pair.Value;
        }

        /// <summary>Makes the language current with the given dictionaries: in place of the current set, or added to it.</summary>
        public void UpdateCurrentSet(string language, List<string> dictionaryIds, bool replace)
        {
            if (replace)
                _currentSet.Clear();
            foreach (string dictionaryId in dictionaryIds)
                if (!_currentSet.Contains(dictionaryId))
                    _currentSet.Add(dictionaryId);
        }
    }
}
