// Stand-in for Unity's native script lifecycle: Awake/OnEnable/OnDisable/OnDestroy and messages called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly object[] s_NoArgs = new object[0];

		public static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
				MethodInfo result = null;
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						if (m.GetParameters().Length != argCount) continue;
						result = m;
						break;
					}
					if (result != null) break;
				}
				s_Methods[key] = result;
				return result;
			}
		}

		public static bool HasMethod(Type type, string name) { return FindMethod(type, name, 0) != null; }

		public static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args ?? s_NoArgs, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target as Object);
				return null;
			}
		}

		// Calls a parameterless message; returns true if the method exists.
		public static bool CallMessage(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null) return false;
			Invoke(target, m, null);
			return true;
		}

		public static bool SendMessage(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = FindMethod(c.GetType(), methodName, 1);
				if (m != null && (value != null || m.GetParameters()[0].ParameterType.IsClass))
				{
					Invoke(c, m, new object[] { value });
					received = true;
					continue;
				}
				m = FindMethod(c.GetType(), methodName, 0);
				if (m != null)
				{
					object r = Invoke(c, m, null);
					if (r is System.Collections.IEnumerator e && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
						Scheduler.Start((MonoBehaviour)c, e, methodName);
					received = true;
				}
			}
			return received;
		}

		public static Component AddComponent(GameObject go, Type type, bool wake)
		{
			if (go == null || go.m_Destroyed)
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
				return null;
			}
			if (type == typeof(Transform)) return go.m_Transform;
			if (type == typeof(RectTransform))
			{
				if (!(go.m_Transform is RectTransform)) go.m_Transform.ReplaceWithRectTransform();
				return go.m_Transform;
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
			{
				Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && go.GetComponent(r) == null && !r.IsAbstract)
						AddComponent(go, r, wake);
			Component c = (Component)Activator.CreateInstance(type, true);
			go.AttachComponent(c);
			Engine.OnComponentAdded(c);
			if (wake) SyncComponent(c);
			return c;
		}

		// Brings every component under go in line with its active/enabled state (Awake, OnEnable, OnDisable).
		public static void SyncTree(GameObject go)
		{
			if (go == null || go.m_Destroyed || go.m_IsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
				SyncComponent(c);
			if (go.m_Destroyed) return;
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed && child.m_Parent == go.m_Transform)
					SyncTree(child.m_GameObject);
		}

		public static void SyncComponent(Component c)
		{
			GameObject go = c.m_GameObject;
			if (c.m_Destroyed || go == null || go.m_Destroyed || go.m_IsAsset || Engine.IsDying(go)) return;
			bool active = go.activeInHierarchy;
			if (active && !c.m_Awoken)
			{
				c.m_Awoken = true;
				CallMessage(c, "Awake");
				if (c.m_Destroyed || go.m_Destroyed) return;
				active = go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool should = active && (b == null || b.m_Enabled);
			if (should && !c.m_EnableCalled)
			{
				c.m_EnableCalled = true;
				if (b != null) CallMessage(c, "OnEnable");
				if (!c.m_Started && !c.m_StartQueued)
				{
					c.m_StartQueued = true;
					Engine.QueueStart(c);
				}
			}
			else if (!should && c.m_EnableCalled)
			{
				c.m_EnableCalled = false;
				if (b != null) CallMessage(c, "OnDisable");
			}
			if (!active && c is MonoBehaviour mb)
				Scheduler.StopAll(mb);
		}

		public static void RunStart(Component c)
		{
			c.m_StartQueued = false;
			if (c.m_Destroyed || c.m_Started || !c.m_EnableCalled) return;
			c.m_Started = true;
			MethodInfo m = FindMethod(c.GetType(), "Start", 0);
			if (m == null) return;
			object r = Invoke(c, m, null);
			if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
				Scheduler.Start(mb, e, "Start");
		}
	}
}
