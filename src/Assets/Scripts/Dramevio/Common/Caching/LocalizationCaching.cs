/*
 * Stores localized string dictionaries from two response shapes in a local database and reads them
 * back as per-dictionary string maps. Both SaveToCache overloads walk language, then dictionary
 * name, then strings data. They serialize each strings payload to JSON and pass it to
 * CacheStrings, which writes only when the incoming timestamp is newer than the stored one.
 * LoadFromCache and GetTimestamps read the same records, keyed by dictionary name and language.
 * GetTimestamps reports 0 where the stored timestamp is -1, and always reports 0 for the key
 * "packages".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Caching {
	public static class LocalizationCaching {

		public static void SaveToCache(LocalizedStringsResponse response) {
			// A null response or null outer map writes nothing.
			if (response != null && response.localeDictionaryStringsData != null) {
				foreach (KeyValuePair<string, Dictionary<string, LocalizedStringsResponse.StringsData>> language in response.localeDictionaryStringsData) {
					foreach (KeyValuePair<string, LocalizedStringsResponse.StringsData> pair in language.Value) {
						string json = Json.SerializeToString(pair.Value.strings, true);
						CacheStrings(language.Key, pair.Key, json, pair.Value.timestamp);
					}
				}
			}
		}

		public static void SaveToCache(LocalizedStringsResponse2 response) {
			if (response != null && response.localeDictionaryStringsData != null) {
				foreach (KeyValuePair<string, Dictionary<string, LocalizedStringsResponse2.StringsData>> language in response.localeDictionaryStringsData) {
					foreach (KeyValuePair<string, LocalizedStringsResponse2.StringsData> pair in language.Value) {
						string json = Json.SerializeToString(pair.Value.strings, true);
						CacheStrings(language.Key, pair.Key, json, pair.Value.timestamp);
					}
				}
			}
		}

		private static void CacheStrings(string language, string dictionaryName, string json, long timestamp) {
			long dicTimestamp = LocalDbManager.GetDictionaryTimestamp(dictionaryName, language);
			// The comparison is strict, so equal timestamps are skipped. For example, with 100
			// stored, an incoming 100 is ignored and an incoming 101 overwrites it. An empty JSON
			// string is never written.
			if (dicTimestamp < timestamp && json.Length > 0) {
				var dbTableModelDictionary = new DbTableModelDictionary {
					Key = dictionaryName,
					Value = json,
					Language = language,
					Timestamp = timestamp
				};
				LocalDbManager.AddOrUpdateLocalization(dbTableModelDictionary);
			}
		}

		public static Dictionary<string, Dictionary<string, string>> LoadFromCache(string[] dictionaryNames, string language) {
			// Distinct keeps ToDictionary from throwing on repeated names. Every requested name
			// gets an entry, even when its record is missing.
			return dictionaryNames.Distinct().ToDictionary(key => key, key => GetStringsFromDictionary(key, language));
		}

		private static Dictionary<string, string> GetStringsFromDictionary(string key, string language) {
			var dbTableModelDictionary = LocalDbManager.GetDictionary(key, language);
			// A missing record or a null value logs an error and yields an empty map, so callers
			// can still index the result.
			if (dbTableModelDictionary == null || dbTableModelDictionary.Value == null) {
				Debug.LogError("Localization dictionary for " + key + " " + language + " is missing");
				return new Dictionary<string, string>();
			}
			return Json.DeserializeFromString<Dictionary<string, string>>(dbTableModelDictionary.Value);
		}

		public static Dictionary<string, Dictionary<string, long>> GetTimestamps(string[] keys, string language) {
			var ret = new Dictionary<string, long>();
			foreach (var key in keys.Distinct()) {
				long timestamp = LocalDbManager.GetDictionaryTimestamp(key, language);
				// The "packages" key reports 0 whatever is stored, and so does a stored value of
				// -1.
				if (timestamp == -1 || key == "packages") {
					timestamp = 0;
				}
				ret.Add(key, timestamp);
			}

			// The result nests the per-key timestamps under the single requested language.
			return new Dictionary<string, Dictionary<string, long>> {
				{language, ret}
			};
		}
	}
}
