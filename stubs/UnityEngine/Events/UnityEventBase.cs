// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the runtime listener list shared by every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized (Instantiate does not copy them), as in Unity.
		[NonSerialized]
		private List<Delegate> _listeners;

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

		// Removes the runtime listeners (persistent ones, set in the editor, do not exist here).
		public void RemoveAllListeners()
		{
			if (_listeners != null)
				_listeners.Clear();
		}

		public int GetPersistentEventCount()
		{
			return 0;
		}

		public override string ToString()
		{
			return base.ToString() + " " + GetType().FullName;
		}
	}
}
