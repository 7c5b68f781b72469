// Stand-in for UnityEngine.GameObject (Unity engine): components, tag, layer, active state with lifecycle cascade, Find*.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal int m_Layer;
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal bool m_DontDestroyOnLoad;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			bool rect = false;
			if (components != null)
				foreach (Type t in components)
					if (t == typeof(RectTransform)) rect = true;
			Transform tr = rect ? new RectTransform() : new Transform();
			AttachComponent(tr);
			m_Transform = tr;
			Engine.AddRoot(this);
			if (components != null)
				foreach (Type t in components)
					if (t != typeof(Transform) && t != typeof(RectTransform))
						AddComponent(t);
		}

		internal GameObject(string name, bool asset, bool rectTransform)
		{
			m_Name = name;
			m_IsAsset = asset;
			Transform tr = rectTransform ? new RectTransform() : new Transform();
			AttachComponent(tr);
			m_Transform = tr;
			if (!asset)
				Engine.AddRoot(this);
		}

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}
		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Lifecycle.SyncTree(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			return Lifecycle.AddComponent(this, componentType, true);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) results.Add(t);
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(typeof(T), includeInactive, o => results.Add((T)(object)o));
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list.Add);
			return list.ToArray();
		}

		internal void CollectInChildren(Type type, bool includeInactive, Action<Component> add)
		{
			if (m_Destroyed) return;
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) add(c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed)
					child.m_GameObject.CollectInChildren(type, includeInactive, add);
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && c is T x) list.Add(x);
			}
			return list.ToArray();
		}
		public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// ---- static find ----
		public static GameObject Find(string name)
		{
			return Engine.FindActiveByNameOrPath(name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllSceneObjects(false))
				if (go.m_Tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.AllSceneObjects(false))
				if (go.m_Tag == tag) list.Add(go);
			return list.ToArray();
		}

	}
}
