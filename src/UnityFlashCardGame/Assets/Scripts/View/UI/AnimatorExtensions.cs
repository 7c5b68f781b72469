/*
 * Fires trigger, sets waitingBool, then waits frame by frame until something clears that bool;
 * otherwise the coroutine never ends.
 */
using System.Collections;
using UnityEngine;

public static class AnimatorExtensions
{
    public static IEnumerator SetTriggerAndWait(this Animator animator, string trigger, string waitingBool)
    {
        animator.SetTrigger(trigger);
        animator.SetBool(waitingBool, true);
        while (animator.GetBool(waitingBool))
        {
            yield return null;
        }
        yield break;
    }
}
