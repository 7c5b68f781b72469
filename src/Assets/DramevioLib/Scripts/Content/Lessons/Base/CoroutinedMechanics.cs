/*
 * Base behaviour for lessons that holds their timing fields and runs coroutines with nested
 * enumerators flattened into one, so a single handle controls the whole chain.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class CoroutinedMechanics : MonoBehaviour
	{
		protected uint _startTimeStamp;
		protected bool _calculateMechanicsTime;
		protected float _mechanicsActualTime;
		protected IEnumerator CoroutineWrapper(IEnumerator coroutine)
		{
			for (; coroutine.MoveNext();)
			{
				var nested = coroutine.Current as IEnumerator;
				if (nested != null)
				{
					// Execute all nested instructions before we yield the IEnumerator.
					var nestedChild = CoroutineWrapper(nested);
					for (; nestedChild.MoveNext();)
					{
						yield return nestedChild.Current;
					}
				}
				else
				{
					yield return coroutine.Current;
				}
			}
		}
		protected Coroutine StartWrapedCoroutine(IEnumerator coroutine)
		{
			var inner = CoroutineWrapper(coroutine);
			return StartCoroutine(inner);
		}

		protected virtual void Update()
		{
			if (_calculateMechanicsTime)
			{
				// Adds at most 1 s per frame, so a long stall counts as one second.
				_mechanicsActualTime += Mathf.Clamp01(Time.unscaledDeltaTime);
			}
		}
	}
}
