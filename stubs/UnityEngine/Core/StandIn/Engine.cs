// Stand-in for Unity's native object registry and player loop: roots, lookup, frames, deferred Destroy, scene reset.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Engine
	{
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<WeakReference<Object>> s_Others = new List<WeakReference<Object>>();
		static readonly List<Component> s_Updatables = new List<Component>();
		static readonly List<Component> s_FixedUpdatables = new List<Component>();
		static readonly List<Component> s_GUIs = new List<Component>();
		static List<Component> s_PendingStarts = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly HashSet<GameObject> s_Dying = new HashSet<GameObject>();
		static readonly Dictionary<Type, int> s_UpdateKinds = new Dictionary<Type, int>();

		public static void RegisterObject(Object o)
		{
			if (o is GameObject || o is Component) return;
			lock (s_Others)
			{
				if (s_Others.Count > 256 && (s_Others.Count & 255) == 0)
					s_Others.RemoveAll(w => !w.TryGetTarget(out Object x) || x.m_Destroyed);
				s_Others.Add(new WeakReference<Object>(o));
			}
		}

		public static void AddRoot(GameObject go)
		{
			if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go);
		}

		public static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

		public static bool IsDying(GameObject go) { return s_Dying.Contains(go); }

		static int UpdateKind(Type t)
		{
			lock (s_UpdateKinds)
			{
				if (!s_UpdateKinds.TryGetValue(t, out int k))
				{
					k = 0;
					if (Lifecycle.HasMethod(t, "Update") || Lifecycle.HasMethod(t, "LateUpdate")) k |= 1;
					if (Lifecycle.HasMethod(t, "FixedUpdate")) k |= 2;
					if (Lifecycle.HasMethod(t, "OnGUI")) k |= 4;
					s_UpdateKinds[t] = k;
				}
				return k;
			}
		}

		public static void OnComponentAdded(Component c)
		{
			int k = UpdateKind(c.GetType());
			if ((k & 1) != 0) s_Updatables.Add(c);
			if ((k & 2) != 0) s_FixedUpdatables.Add(c);
			if ((k & 4) != 0) s_GUIs.Add(c);
			if (c is Collider collider) Physics.Register(collider);
		}

		public static void QueueStart(Component c) { s_PendingStarts.Add(c); }

		// ---- lookup ----
		public static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
		{
			foreach (GameObject root in s_Roots.ToArray())
				foreach (GameObject go in Walk(root, includeInactive))
					yield return go;
		}

		static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
		{
			if (go.m_Destroyed) yield break;
			if (!includeInactive && !go.m_ActiveSelf) yield break;
			yield return go;
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				foreach (GameObject g in Walk(child.m_GameObject, includeInactive))
					yield return g;
		}

		public static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type == null) yield break;
			bool gos = type.IsAssignableFrom(typeof(GameObject));
			bool comps = type.IsInterface || type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type);
			bool others = !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject);
			if (gos)
				foreach (GameObject go in AllSceneObjects(includeInactive))
					yield return go;
			if (comps)
				foreach (GameObject go in AllSceneObjects(includeInactive))
					foreach (Component c in go.m_Components.ToArray())
						if (!c.m_Destroyed && type.IsInstanceOfType(c))
							yield return c;
			if (others)
			{
				List<Object> found = new List<Object>();
				lock (s_Others)
					foreach (WeakReference<Object> w in s_Others)
						if (w.TryGetTarget(out Object o) && !o.m_Destroyed && type.IsInstanceOfType(o))
							found.Add(o);
				foreach (Object o in found) yield return o;
			}
		}

		public static GameObject FindActiveByNameOrPath(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in AllSceneObjects(false))
					if (go.name == name) return go;
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			foreach (GameObject go in AllSceneObjects(false))
			{
				if (rootOnly && go.m_Transform.m_Parent != null) continue;
				string first = path.Split('/')[0];
				if (go.name != first) continue;
				int slash = path.IndexOf('/');
				if (slash < 0) return go;
				Transform t = go.m_Transform.FindPath(path.Substring(slash + 1), true);
				if (t != null) return t.m_GameObject;
			}
			return null;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go == null) return;
			if (go.m_Transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroyOnLoad = true;
		}

		// ---- destroy ----
		public static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		static void ProcessDestroys()
		{
			if (s_PendingDestroys.Count == 0) return;
			float now = Time.time;
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_PendingDestroys.Count; i++)
			{
				if (s_PendingDestroys[i].Value <= now)
				{
					due.Add(s_PendingDestroys[i].Key);
					s_PendingDestroys.RemoveAt(i);
					i--;
				}
			}
			foreach (Object o in due)
				if (!o.m_Destroyed) DestroyNow(o);
		}

		public static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroyed) return;
			if (obj is GameObject go) { DestroyGameObject(go); return; }
			if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c);
				return;
			}
			if (obj is ScriptableObject)
			{
				Lifecycle.CallMessage(obj, "OnDisable");
				Lifecycle.CallMessage(obj, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			GameObject go = c.m_GameObject;
			if (c.m_EnableCalled)
			{
				c.m_EnableCalled = false;
				if (c is Behaviour) Lifecycle.CallMessage(c, "OnDisable");
			}
			if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); }
			if (c.m_Awoken && !c.m_Destroyed) Lifecycle.CallMessage(c, "OnDestroy");
			c.m_Destroyed = true;
			if (go != null) go.m_Components.Remove(c);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) Collect(child.m_GameObject, list);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (s_Dying.Contains(go)) return;
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree) s_Dying.Add(g);
			try
			{
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
					{
						if (c.m_EnableCalled && !c.m_Destroyed)
						{
							c.m_EnableCalled = false;
							if (c is Behaviour) Lifecycle.CallMessage(c, "OnDisable");
						}
						if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); }
					}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed)
						{
							Lifecycle.CallMessage(c, "OnDestroy");
							if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); }
						}
				Transform parent = go.m_Transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.m_Transform);
				else s_Roots.Remove(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components)
						c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
			}
			finally
			{
				foreach (GameObject g in tree) s_Dying.Remove(g);
			}
		}

		// ---- frame ----
		static bool s_InFrame;

		static void RunPendingStarts()
		{
			for (int guard = 0; guard < 100 && s_PendingStarts.Count > 0; guard++)
			{
				List<Component> list = s_PendingStarts;
				s_PendingStarts = new List<Component>();
				foreach (Component c in list)
					Lifecycle.RunStart(c);
			}
		}

		static void CallAll(List<Component> list, string message)
		{
			Component[] snapshot = list.ToArray();
			bool compact = false;
			foreach (Component c in snapshot)
			{
				if (c.m_Destroyed) { compact = true; continue; }
				if (!c.m_EnableCalled || !c.m_Started) continue;
				MethodInfo m = Lifecycle.FindMethod(c.GetType(), message, 0);
				if (m != null) Lifecycle.Invoke(c, m, null);
			}
			if (compact) list.RemoveAll(c => c.m_Destroyed);
		}

		public static void Frame()
		{
			if (s_InFrame) throw new InvalidOperationException("Host.Frame() called from inside a frame.");
			s_InFrame = true;
			try
			{
				Time.BeginFrame();
				RunPendingStarts();
				int steps = 0;
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && steps < 10)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					steps++;
					if (s_FixedUpdatables.Count > 0) CallAll(s_FixedUpdatables, "FixedUpdate");
					Physics.SendTriggerMessages();
				}
				if (steps == 10 && Time.fixedTime + Time.fixedDeltaTime <= Time.time) Time.fixedTime = Time.time;
				CallAll(s_Updatables, "Update");
				Scheduler.Tick(false);
				CallAll(s_Updatables, "LateUpdate");
				Scheduler.Tick(true);
				if (s_GUIs.Count > 0)
				{
					Event.BeginPass();
					CallAll(s_GUIs, "OnGUI");
				}
				ProcessDestroys();
				Devices.EndFrame();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		public static void DestroyScene(bool all)
		{
			foreach (GameObject go in s_Roots.ToArray())
				if (all || !go.m_DontDestroyOnLoad)
					DestroyNow(go);
			s_PendingDestroys.RemoveAll(p => p.Key.m_Destroyed);
		}

		public static void Reset()
		{
			DestroyScene(true);
			s_Roots.Clear();
			lock (s_Others)
			{
				foreach (WeakReference<Object> w in s_Others)
					if (w.TryGetTarget(out Object o)) o.m_Destroyed = true;
				s_Others.Clear();
			}
			s_Updatables.Clear();
			s_FixedUpdatables.Clear();
			s_GUIs.Clear();
			s_PendingStarts.Clear();
			s_PendingDestroys.Clear();
			Scheduler.Reset();
			Devices.Reset();
			Physics.Reset();
		}
	}
}
