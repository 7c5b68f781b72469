// Stand-in for UnityEngine.Events.UnityEvent<T0, T1> (Unity engine): an event with 2 argument(s) and its persistent calls and runtime listeners.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0, T1> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokePersistent(arg0, arg1);
			foreach (Delegate d in Snapshot())
				((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}
}
