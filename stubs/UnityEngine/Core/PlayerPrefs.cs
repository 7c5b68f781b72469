// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value store persisted as JSON under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly object s_Lock = new object();
		static Store s_Store;
		static string s_File;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				string file = FilePath;
				if (s_Store == null || s_File != file)
				{
					s_File = file;
					s_Store = null;
					try
					{
						if (File.Exists(file)) s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(file));
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
					}
					if (s_Store == null) s_Store = new Store();
					if (s_Store.ints == null) s_Store.ints = new Dictionary<string, int>();
					if (s_Store.floats == null) s_Store.floats = new Dictionary<string, float>();
					if (s_Store.strings == null) s_Store.strings = new Dictionary<string, string>();
				}
				return s_Store;
			}
		}

		static void Remove(Store d, string key)
		{
			d.ints.Remove(key);
			d.floats.Remove(key);
			d.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock) { Store d = Data; Remove(d, key); d.ints[key] = value; Write(); }
		}
		public static void SetFloat(string key, float value)
		{
			lock (s_Lock) { Store d = Data; Remove(d, key); d.floats[key] = value; Write(); }
		}
		public static void SetString(string key, string value)
		{
			lock (s_Lock) { Store d = Data; Remove(d, key); d.strings[key] = value ?? ""; Write(); }
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_Lock) return Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock) { Store d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock) { Remove(Data, key); Write(); }
		}

		public static void DeleteAll()
		{
			lock (s_Lock) { s_Store = new Store(); s_File = FilePath; Write(); }
		}

		public static void Save()
		{
			lock (s_Lock) Write();
		}

		static void Write()
		{
			Store d = Data;
			try
			{
				string tmp = s_File + ".tmp";
				File.WriteAllText(tmp, JsonConvert.SerializeObject(d, Formatting.Indented));
				File.Move(tmp, s_File, true);
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not write " + s_File + ": " + e.Message);
			}
		}

		internal static void ResetCache()
		{
			lock (s_Lock) { s_Store = null; s_File = null; }
		}
	}
}
