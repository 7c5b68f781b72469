// Stand-in for UnityEngine.AsyncOperation (Unity engine): an awaitable background operation (done at once here unless a subclass says otherwise).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		Action<AsyncOperation> m_Completed;

		public AsyncOperation() { }
		internal AsyncOperation(bool done) { m_IsDone = done; }

		public bool isDone { get { return IsDoneCore(); } }
		public float progress { get { return isDone ? 1f : ProgressCore(); } }
		public bool allowSceneActivation { get; set; } = true;

		internal virtual bool IsDoneCore() { return m_IsDone; }
		internal virtual float ProgressCore() { return 0f; }

		// Marks the operation done and fires completed (for stand-in subclasses).
		internal void SetDone()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			Action<AsyncOperation> c = m_Completed;
			if (c != null) c(this);
		}

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone) value(this);
				else m_Completed += value;
			}
			remove { m_Completed -= value; }
		}
	}
}
