// Stand-in for UnityEngine.Resources (Unity engine): loads text, ScriptableObject JSON and prefab JSON files from the project's Resources folders; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr", ".tif" };
		static readonly string[] s_AudioExtensions = { ".mp3", ".wav", ".ogg", ".aif", ".aiff" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			return LoadUncached(path, type);
		}

		// One asset object per file (or per path and type for placeholders), as Unity returns the same asset each time.
		static Object Cached(string key, Func<Object> make)
		{
			if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
			Object o = make();
			if (o != null) s_Cache[key] = o;
			return o;
		}

		static string FindFile(string path, params string[] extensions)
		{
			foreach (string root in Host.ResourceRoots)
				foreach (string ext in extensions)
				{
					string f = Path.Combine(root, path + ext);
					if (File.Exists(f)) return f;
				}
			return null;
		}

		static string FindAnyFile(string path)
		{
			string dirPart = Path.GetDirectoryName(path) ?? "";
			string namePart = Path.GetFileName(path);
			foreach (string root in Host.ResourceRoots)
			{
				string dir = Path.Combine(root, dirPart);
				if (!Directory.Exists(dir)) continue;
				foreach (string f in Directory.GetFiles(dir, namePart + ".*"))
					if (!f.EndsWith(".cs") && !f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == namePart) return f;
			}
			return null;
		}

		static string LastName(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}

		static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !t.IsAbstract
				&& !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
				&& !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(TextAsset).IsAssignableFrom(t);
		}

		static Object LoadUncached(string path, Type type)
		{
			string name = LastName(path);
			bool wantsGo = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsGo)
			{
				string prefab = FindFile(path, ".prefab.json");
				if (prefab != null)
				{
					GameObject go = (GameObject)Cached(prefab, () => PrefabLoader.LoadAsset(prefab, name));
					if (go == null) return null;
					if (type == typeof(Object) || type == typeof(GameObject)) return go;
					return go.GetComponent(type);
				}
				if (type != typeof(Object)) return null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
			{
				string json = FindFile(path, ".json", ".asset");
				if (json == null) return null;
				return Cached(json + "|" + type.FullName, () => PrefabLoader.LoadScriptableObject(json, type, name));
			}
			if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
			{
				string text = FindFile(path, s_TextExtensions);
				if (text != null) return Cached(text, () => new TextAsset(name, File.ReadAllBytes(text)));
				if (type != typeof(Object)) return null;
				string any = FindAnyFile(path);
				if (any == null) return null;
				string ext = Path.GetExtension(any).ToLowerInvariant();
				Type art = null;
				if (Array.IndexOf(s_ImageExtensions, ext) >= 0) art = TypeResolver.Find("UnityEngine.Texture2D");
				else if (Array.IndexOf(s_AudioExtensions, ext) >= 0) art = TypeResolver.Find("UnityEngine.AudioClip");
				return art == null ? null : Cached(path + "|" + art.FullName, () => Placeholder(art, name));
			}
			if (IsArt(type)) return Cached(path + "|" + type.FullName, () => Placeholder(type, name));
			return null;
		}

		internal static Object Placeholder(Type type, string name)
		{
			Object o = (Object)SerializedFields.NewInstance(type);
			o.m_Name = name;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T)))
				if (o is T t) list.Add(t);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			if (path == null) return list.ToArray();
			path = path.Replace('\\', '/').Trim('/');
			HashSet<string> seen = new HashSet<string>();
			foreach (string root in Host.ResourceRoots)
			{
				string dir = path.Length == 0 ? root : Path.Combine(root, path);
				if (!Directory.Exists(dir)) continue;
				foreach (string f in Directory.GetFiles(dir))
				{
					if (f.EndsWith(".cs") || f.EndsWith(".meta")) continue;
					string n = Path.GetFileName(f);
					if (n.EndsWith(".prefab.json")) n = n.Substring(0, n.Length - ".prefab.json".Length);
					else n = Path.GetFileNameWithoutExtension(f);
					if (!seen.Add(n)) continue;
					Object o = Load(path.Length == 0 ? n : path + "/" + n, systemTypeInstance);
					if (o != null) list.Add(o);
				}
			}
			if (list.Count == 0)
			{
				Object single = Load(path, systemTypeInstance);
				if (single != null) list.Add(single);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

		internal static void ClearCache() { s_Cache.Clear(); }
	}
}
