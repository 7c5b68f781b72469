/*
 * Composes Unity coroutine waits through CoroutinesManager. With waits for two pieces of work that
 * run side by side, while After starts the second only once the first has finished. Each public
 * method first lets IsAlreadyCompleted handle a null side, then starts a wrapper coroutine and
 * passes onComplete to CoroutinesManager.Async, which fires it after the wrapper ends.
 */
using System.Collections;
using UnityEngine;

public static class CoroutinesUtils
{
    public static YieldInstruction With(this YieldInstruction coroutine, IEnumerator other, System.Action onComplete = null)
    {
        if (IsAlreadyCompleted(ref coroutine, other, onComplete))
        {
            return coroutine;
        }

        // Starting other here, before the wrapper, makes it run alongside coroutine, so the
        // wrapper finishes when the longer of the two does.
        var running = CoroutinesManager.Async(other);
        return CoroutinesManager.Async(WithInternal(coroutine, running), onComplete);
    }

    public static YieldInstruction With(this YieldInstruction coroutine, YieldInstruction other, System.Action onComplete = null)
    {
        if (IsAlreadyCompleted(ref coroutine, other, onComplete))
        {
            return coroutine;
        }

        return CoroutinesManager.Async(WithInternal(coroutine, other), onComplete);
    }

    public static YieldInstruction After(this YieldInstruction coroutine, IEnumerator after, System.Action onComplete = null)
    {
        if (IsAlreadyCompleted(ref coroutine, after, onComplete))
        {
            return coroutine;
        }

        return CoroutinesManager.Async(AfterInternal(coroutine, after), onComplete);
    }

    /// <summary>
    /// Returns true when one side is null and coroutine already holds the whole result: with no
    /// after only coroutine is awaited, and with no coroutine only after is.
    /// </summary>
    private static bool IsAlreadyCompleted(ref YieldInstruction coroutine, YieldInstruction after, System.Action onComplete)
    {
        if (after == null)
        {
            coroutine = AutoCompleteWithoutAfter(coroutine, onComplete);
            return true;
        }

        if (coroutine == null)
        {
            coroutine = CoroutinesManager.Await(after, onComplete);
            return true;
        }

        return false;
    }

    private static bool IsAlreadyCompleted(ref YieldInstruction coroutine, IEnumerator after, System.Action onComplete)
    {
        if (after == null)
        {
            coroutine = AutoCompleteWithoutAfter(coroutine, onComplete);
            return true;
        }

        if (coroutine == null)
        {
            coroutine = CoroutinesManager.Async(after, onComplete);
            return true;
        }

        return false;
    }

    private static YieldInstruction AutoCompleteWithoutAfter(YieldInstruction coroutine,
        System.Action onComplete)
    {
        // With both sides null there is nothing to wait on, so onComplete runs synchronously and
        // the caller gets null.
        if (coroutine == null)
        {
            if (onComplete != null)
            {
                onComplete();
            }

            return null;
        }

        return CoroutinesManager.Await(coroutine, onComplete);
    }

    private static IEnumerator WithInternal(YieldInstruction coroutine, YieldInstruction with)
    {
        yield return coroutine;
        yield return with;
    }

    private static IEnumerator AfterInternal(YieldInstruction coroutine, IEnumerator after)
    {
        yield return coroutine;
        // Unlike the IEnumerator With overload, after is started only here, once coroutine is
        // done, so the two run one after the other.
        yield return CoroutinesManager.Async(after);
    }
}
