// Stand-in for UnityEngine.WaitWhile (Unity engine): coroutine wait while a predicate holds.
using System;

namespace UnityEngine
{
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return m_Predicate(); } }
	}
}
