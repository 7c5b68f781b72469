// Stand-in for UnityEngine.ScriptableObject (Unity engine): data assets, CreateInstance with Awake/OnEnable.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = TypeResolver.Find(className);
			return t == null ? null : CreateInstance(t);
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = CreateUnawoken(type);
			Wake(so);
			return so;
		}

		internal static ScriptableObject CreateUnawoken(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Name = "";
			return so;
		}

		internal static void Wake(ScriptableObject so)
		{
			Lifecycle.CallMessage(so, "Awake");
			if (!so.m_Destroyed) Lifecycle.CallMessage(so, "OnEnable");
		}
	}
}
