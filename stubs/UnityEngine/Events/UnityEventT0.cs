// Stand-in for UnityEngine.Events.UnityEvent<T0> (Unity engine): an event with 1 argument(s) and its persistent calls and runtime listeners.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (Delegate d in Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
