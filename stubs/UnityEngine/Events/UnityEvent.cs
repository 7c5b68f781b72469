// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): an event with no arguments and its persistent calls and runtime listeners.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}
}
