// The stand-in's host API (not Unity's): lets a host program build scenes, run frames and send taps/drags.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Host
	{
		// Builds the scene of the given name (called by SceneManager.LoadScene after the old scene is cleared).
		public static Action<string> SceneBuilder;

		// Raised by Tap/Drag for gesture stand-ins (EasyTouch).
		public static event Action<GameObject> Tapped;
		public static event Action<GameObject, GameObject> Dragged;

		static List<string> s_ResourceRoots;

		// Folders searched by Resources.Load (default: every Resources folder under the project's src/).
		public static List<string> ResourceRoots
		{
			get
			{
				if (s_ResourceRoots == null) s_ResourceRoots = DefaultResourceRoots();
				return s_ResourceRoots;
			}
			set { s_ResourceRoots = value; }
		}

		// Texts the last immediate-mode GUI pass drew (labels, buttons), in order.
		public static readonly List<string> GuiTexts = new List<string>();

		// True once Application.Quit was called.
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }

		public static void Frame() { Engine.Frame(); }

		public static void Run(float seconds)
		{
			const double frame = 1.0 / 60.0;
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			double next = 0;
			while (sw.Elapsed.TotalSeconds < seconds)
			{
				Frame();
				next += frame;
				double wait = next - sw.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				else next = sw.Elapsed.TotalSeconds;
			}
		}

		public static void Reset()
		{
			Engine.Reset();
			ResetBlanks();
			PlayerPrefs.ResetCache();
			Resources.ClearCache();
			SceneManager.Reset();
			Time.Reset();
			Application.s_QuitRequested = false;
		}

		public static IEnumerable<GameObject> Roots()
		{
			foreach (GameObject go in Engine.s_Roots.ToArray())
				if (!go.m_Destroyed) yield return go;
		}

		// Active object by name or by path ("A/B/C", matched from any level) anywhere in the scene.
		public static GameObject FindAnyByName(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') < 0)
				return Engine.FindActiveByNameOrPath(name);
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.AllSceneObjects(false))
			{
				if (go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if (t == null || t.m_GameObject.name != parts[i]) { ok = false; break; }
				}
				if (ok) return go;
			}
			return null;
		}

		public static void FillBlankReferences(GameObject root) { BlankFiller.Fill(root); }

		// The project class's type prefab (<Type>.prefab.json in a Resources folder) as an asset, or null.
		public static GameObject LoadTypePrefab(Type type) { return BlankFiller.TypePrefabAsset(type); }

		internal static void ResetBlanks() { BlankFiller.ResetScene(); }

		public static void Tap(GameObject go)
		{
			if (go == null) return;
			Action<GameObject> t = Tapped;
			if (t != null) t(go);
			if (go == null || !go.activeInHierarchy) return;
			Lifecycle.SendMessage(go, "OnMouseDown", null);
			Lifecycle.SendMessage(go, "OnMouseUp", null);
			Lifecycle.SendMessage(go, "OnMouseUpAsButton", null);
		}

		public static void Drag(GameObject go, GameObject target)
		{
			if (go == null) return;
			Action<GameObject, GameObject> d = Dragged;
			if (d != null) d(go, target);
			if (go == null || !go.activeInHierarchy) return;
			Lifecycle.SendMessage(go, "OnMouseDown", null);
			Lifecycle.SendMessage(go, "OnMouseDrag", null);
			Lifecycle.SendMessage(go, "OnMouseUp", null);
		}

		// The nearest folder (from the app's base directory, then the current one) holding Assembly-CSharp.csproj.
		internal static string ProjectRoot()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				string dir = start;
				while (!string.IsNullOrEmpty(dir))
				{
					if (File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) return dir;
					dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
				}
			}
			return null;
		}

		static List<string> DefaultResourceRoots()
		{
			List<string> list = new List<string>();
			string root = ProjectRoot();
			if (root == null) return list;
			string src = Path.Combine(root, "src");
			if (!Directory.Exists(src)) return list;
			foreach (string d in Directory.EnumerateDirectories(src, "Resources", SearchOption.AllDirectories))
				list.Add(d);
			list.Sort(StringComparer.Ordinal);
			return list;
		}
	}
}
