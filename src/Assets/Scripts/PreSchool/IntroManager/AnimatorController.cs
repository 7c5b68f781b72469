/*
 * Plays a named state on animator layer 0 once and raises OnFinish when it is over. PlayOnce
 * checks that the state exists; a coroutine then jumps to it and watches the current state hash to
 * decide when playback has ended.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (Animator))]
public class AnimatorController : MonoBehaviour
{
    public event Action OnFinish;

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void PlayOnce(string stateName)
    {
        if(_animator.HasState(0, Animator.StringToHash(stateName)))
            StartCoroutine(PlayOnceCoroutine(stateName));
        else
        {
            Debug.LogError(string.Format("Unsupported state name \"{0}\"passed into AnimatorController", stateName));
        }
    }

    /// <summary>
    /// A zero-length CrossFade switches at once. Replaying the current state restarts it, so after
    /// one frame the wait ends when the state changes or normalizedTime reaches 1. For a different
    /// state the end is the return to the starting state: starting from idle and playing jump, it
    /// waits to leave idle, then waits until idle is current again.
    /// </summary>
    private IEnumerator PlayOnceCoroutine(string stateName)
    {
        var info = _animator.GetCurrentAnimatorStateInfo(0);
        var initialStateNameHash = info.fullPathHash;
        var playingSameState = info.IsName(stateName);

        _animator.CrossFade(stateName, 0f, 0);

        if (playingSameState)
        {
            yield return null;

            while (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == initialStateNameHash &&
                   _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
        }
        else
        {
            while (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == initialStateNameHash) 
            {
                yield return null;
            }
            
            while (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash != initialStateNameHash)
            {
                yield return null;
            }
        }

        if(OnFinish != null)
            OnFinish.Invoke();
    }
}
