// Stand-in for Unity's native coroutine and Invoke scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Scheduler
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine, Async }

		sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
			public bool Cancelled;
		}

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Root = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			Step(c);
			return c;
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			s_Running.Remove(c);
		}

		static void Step(Coroutine c)
		{
			if (c.m_Stepping) return;
			c.m_Stepping = true;
			try
			{
				while (true)
				{
					if (c.m_Done) return;
					if (c.m_Stack.Count == 0) { Finish(c); return; }
					IEnumerator top = c.m_Stack.Peek();
					bool moved;
					try { moved = top.MoveNext(); }
					catch (Exception e)
					{
						Debug.LogException(e, c.m_Owner);
						Finish(c);
						return;
					}
					if (c.m_Done) return;
					if (!moved) { c.m_Stack.Pop(); continue; }
					object y = top.Current;
					c.m_SetFrame = Time.frameCount;
					if (y == null) { c.m_Wait = Wait.NextFrame; return; }
					if (y is WaitForSeconds ws) { c.m_Wait = Wait.Seconds; c.m_Until = Time.time + ws.m_Seconds; return; }
					if (y is WaitForEndOfFrame) { c.m_Wait = Wait.EndOfFrame; return; }
					if (y is WaitForFixedUpdate) { c.m_Wait = Wait.NextFrame; return; }
					if (y is Coroutine other)
					{
						if (other.m_Done) continue;
						c.m_Wait = Wait.Coroutine; c.m_WaitFor = other; return;
					}
					if (y is AsyncOperation op)
					{
						if (op.isDone) continue;
						c.m_Wait = Wait.Async; c.m_Op = op; return;
					}
					if (y is IEnumerator nested)
					{
						if (c.m_Stack.Count > 1000) { Debug.LogError("Coroutine nesting too deep"); Finish(c); return; }
						c.m_Stack.Push(nested);
						continue;
					}
					c.m_Wait = Wait.NextFrame;
					return;
				}
			}
			finally
			{
				c.m_Stepping = false;
			}
		}

		static bool IsDue(Coroutine c, bool endOfFrame)
		{
			switch (c.m_Wait)
			{
				case Wait.EndOfFrame: return endOfFrame;
				case Wait.NextFrame: return !endOfFrame && Time.frameCount > c.m_SetFrame;
				case Wait.Seconds: return !endOfFrame && Time.frameCount > c.m_SetFrame && Time.time >= c.m_Until;
				case Wait.Coroutine: return !endOfFrame && c.m_WaitFor.m_Done;
				case Wait.Async: return !endOfFrame && c.m_Op.isDone;
				default: return false;
			}
		}

		public static void Tick(bool endOfFrame)
		{
			if (!endOfFrame) TickInvokes();
			Coroutine[] snapshot = s_Running.ToArray();
			foreach (Coroutine c in snapshot)
			{
				if (c.m_Done || c.m_Stepping) continue;
				MonoBehaviour owner = c.m_Owner;
				if (owner == null || owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (IsDue(c, endOfFrame))
				{
					c.m_Wait = Wait.None;
					Step(c);
				}
			}
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == owner && ReferenceEquals(c.m_Root, routine)) Finish(c);
		}

		public static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (!routine.m_Done) Finish(routine);
		}

		public static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == owner && c.m_MethodName == methodName) Finish(c);
		}

		public static void StopAll(MonoBehaviour owner)
		{
			if (s_Running.Count == 0) return;
			foreach (Coroutine c in s_Running.ToArray())
				if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
		}

		// ---- Invoke ----
		public static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			if (repeat == 0f)
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
				return;
			}
			s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
		}

		public static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in s_Invokes)
				if (ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method)) i.Cancelled = true;
			s_Invokes.RemoveAll(i => i.Cancelled);
		}

		public static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in s_Invokes)
				if (!i.Cancelled && ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method)) return true;
			return false;
		}

		static void TickInvokes()
		{
			if (s_Invokes.Count == 0) return;
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.Cancelled) continue;
				if (i.Owner == null || i.Owner.m_Destroyed) { i.Cancelled = true; continue; }
				if (Time.time < i.Due) continue;
				if (i.Repeat > 0f) i.Due += i.Repeat; else i.Cancelled = true;
				MethodInfo m = Lifecycle.FindMethod(i.Owner.GetType(), i.Method, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
					i.Cancelled = true;
					continue;
				}
				Lifecycle.Invoke(i.Owner, m, null);
			}
			s_Invokes.RemoveAll(i => i.Cancelled);
		}

		public static void Reset()
		{
			foreach (Coroutine c in s_Running.ToArray()) Finish(c);
			s_Running.Clear();
			s_Invokes.Clear();
		}
	}
}
