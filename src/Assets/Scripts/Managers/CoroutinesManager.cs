/*
 * Hosts coroutines on one persistent singleton and adds completion callbacks and named groups that
 * can be stopped together. A callback is attached by starting a second coroutine that yields on
 * the first and then invokes it. Grouped coroutines stay in _coroutines from their start until
 * that watcher removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CoroutinesManager : UnitySingleton<CoroutinesManager>
{
    private readonly Dictionary<string, List<IEnumerator>> _coroutines =
        new Dictionary<string, List<IEnumerator>>();

    protected override void Awake()
    {
        base.Awake();
        // A destroyed host would stop its coroutines, so the host is kept across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public static Coroutine Await(YieldInstruction coroutine, Action onFinish)
    {
        return Instance.StartCoroutine(Instance.AwaitCoroutine(coroutine, onFinish));
    }

    public static Coroutine Async(IEnumerator coroutine, Action onFinish = null)
    {
        var result = Instance.StartCoroutine(coroutine);
        // The returned handle is the work itself, not the waiter, so yielding on it does not wait
        // for onFinish.
        if (onFinish != null) Await(result, onFinish);
        return result;
    }

    public static Coroutine Async(string type, IEnumerator coroutine, Action onFinish = null)
    {
        return Instance.AsyncTypedCoroutine(type, coroutine, onFinish);
    }

    public static void StopAsyncGroup(string type)
    {
        Instance.StopTypedCoroutines(type);
    }

    private IEnumerator AwaitCoroutine(YieldInstruction coroutine, Action onFinish)
    {
        yield return coroutine;
        if (onFinish != null)
            onFinish();
    }

    private Coroutine AsyncTypedCoroutine(string type, IEnumerator coroutine, Action onFinish = null)
    {
        if (string.IsNullOrEmpty(type))
            throw new ArgumentNullException("type");

        if (!_coroutines.ContainsKey(type))
            _coroutines.Add(type, new List<IEnumerator>());

        // Entries are the IEnumerator instances, so StopTypedCoroutines can pass the same object
        // to StopCoroutine. Keys are never removed, so a group that has emptied stays in the
        // dictionary.
        _coroutines[type].Add(coroutine);
        var result = StartCoroutine(coroutine);
        StartCoroutine(AwaitCoroutine(result, () =>
        {
            _coroutines[type].Remove(coroutine);
            if (onFinish != null)
                onFinish();
        }));
        return result;
    }

    private void StopTypedCoroutines(string type)
    {
        if (!_coroutines.ContainsKey(type))
        {
            Debug.Log("No coroutines of " + type + ". Nothing to stop.");
            return;
        }

        // Iterates over a copy because removing from the list while enumerating it would throw.
        foreach (var coroutine in _coroutines[type].ToList())
        {
            _coroutines[type].Remove(coroutine);
            StopCoroutine(coroutine);
        }
    }
}
