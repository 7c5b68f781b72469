// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, awaitable by another coroutine.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal bool m_Stepping;
		internal Scheduler.Wait m_Wait;
		internal int m_SetFrame;
		internal float m_Until;
		internal Coroutine m_WaitFor;
		internal AsyncOperation m_Op;

		internal Coroutine() { }
	}
}
