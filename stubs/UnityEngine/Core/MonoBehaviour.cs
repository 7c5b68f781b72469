// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script lifecycle (called by reflection), coroutines, Invoke.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object r = m.Invoke(this, value == null ? null : new object[] { value });
			IEnumerator e = r as IEnumerator;
			if (e == null) return null;
			if (m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, e, methodName);
		}


		public void StopCoroutine(IEnumerator routine) { if (routine != null) Scheduler.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(this, routine); }
		public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }
		public void StopAllCoroutines() { Scheduler.StopAll(this); }

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
