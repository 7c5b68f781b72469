// Stand-in for UnityEngine.Object (Unity engine): instance ids, names, Destroy, Instantiate, Find*, Unity's null for destroyed objects.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId = 0;

		[NonSerialized] internal int m_InstanceID;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal string m_Name;

		public Object()
		{
			m_InstanceID = --s_NextInstanceId;
			Engine.RegisterObject(this);
		}

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		internal virtual string GetNameInternal() { return m_Name ?? ""; }
		internal virtual void SetNameInternal(string value) { m_Name = value; }

		public int GetInstanceID()
		{
			if (m_InstanceID == 0)
				m_InstanceID = --s_NextInstanceId;
			return m_InstanceID;
		}

		public override int GetHashCode() { return GetInstanceID(); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
				return false;
			return CompareBaseObjects(this, o);
		}

		static bool IsNativeObjectAlive(Object o) { return (object)o != null && !o.m_Destroyed; }

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = !IsNativeObjectAlive(lhs);
			bool rhsNull = !IsNativeObjectAlive(rhs);
			if (lhsNull && rhsNull) return true;
			if (lhsNull || rhsNull) return false;
			return ReferenceEquals(lhs, rhs);
		}

		public static implicit operator bool(Object exists) { return IsNativeObjectAlive(exists); }
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		public override string ToString()
		{
			if (m_Destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNativeObjectAlive(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsNativeObjectAlive(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
		}
		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, true, instantiateInWorldSpace, default(Vector3), default(Quaternion), false);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, false, false, position, rotation, true);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Instantiate(original, parent, true, false, position, rotation, true);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in Engine.FindObjects(type, includeInactive))
				return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T), includeInactive))
				list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			return new List<Object>(Engine.FindObjects(type, includeInactive)).ToArray();
		}
	}
}
