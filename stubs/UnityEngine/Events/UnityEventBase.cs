// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the persistent calls (set in prefab JSON) and runtime listeners shared by every UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized (Instantiate does not copy them), as in Unity.
		[NonSerialized]
		private List<Delegate> _listeners;

		// A listener set in the inspector: target component, method name, and a fixed argument (an Object or JSON text), else the event's own arguments.
		[Serializable]
		internal sealed class PersistentCall
		{
			public Object m_Target;
			public string m_Method;
			public Object m_ObjectArgument;
			public string m_Argument;
		}

		private List<PersistentCall> m_Calls = new List<PersistentCall>();

		internal void AddPersistentCall(PersistentCall call)
		{
			m_Calls.Add(call);
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			MethodInfo[] ms = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name).ToArray();
			return ms.FirstOrDefault(m => m.GetParameters().Length == args) ?? ms.FirstOrDefault(m => m.GetParameters().Length <= 1);
		}

		// Unity invokes the persistent calls before the runtime listeners.
		internal void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall c in m_Calls.ToArray())
			{
				if (c.m_Target == null) continue;
				bool fixedArg = (object)c.m_ObjectArgument != null || c.m_Argument != null;
				MethodInfo m = FindMethod(c.m_Target.GetType(), c.m_Method, fixedArg ? 1 : args.Length);
				if (m == null)
				{
					Debug.LogError("UnityEvent: " + c.m_Target.GetType().Name + " has no method " + c.m_Method);
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				object[] a = ps.Length == 0 ? Array.Empty<object>()
					: (object)c.m_ObjectArgument != null ? new object[] { c.m_ObjectArgument }
					: c.m_Argument != null ? new object[] { JToken.Parse(c.m_Argument).ToObject(ps[0].ParameterType) }
					: ps.Length == args.Length ? args : new object[] { null };
				m.Invoke(c.m_Target, a);
			}
		}

		internal void AddDelegate(Delegate listener)
		{
			if (listener == null)
				throw new ArgumentNullException("call");
			if (_listeners == null)
				_listeners = new List<Delegate>();
			_listeners.Add(listener);
		}

		// Unity removes every registered copy of the same target+method.
		internal void RemoveDelegate(Delegate listener)
		{
			if (listener == null || _listeners == null)
				return;
			_listeners.RemoveAll(d => d.Target == listener.Target && d.Method == listener.Method);
		}

		// The listeners as they are when Invoke starts: adding or removing during the call affects the next Invoke.
		internal Delegate[] Snapshot()
		{
			return _listeners == null || _listeners.Count == 0 ? Array.Empty<Delegate>() : _listeners.ToArray();
		}

		// Removes the runtime listeners (the persistent ones stay, as in Unity).
		public void RemoveAllListeners()
		{
			if (_listeners != null)
				_listeners.Clear();
		}

		public int GetPersistentEventCount()
		{
			return m_Calls.Count;
		}

		public override string ToString()
		{
			return base.ToString() + " " + GetType().FullName;
		}
	}
}
