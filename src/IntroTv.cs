/*
 * Plays a one-shot intro animation and destroys its own object when the animation ends. Callers
 * pass a callback, which StartTransparency invokes through the OnStartTransparency delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class IntroTv : MonoBehaviour
{
    [SerializeField] private Animator _animator;

    public Action OnStartTransparency;

    private const string LOCKING_BOOL = "locking";
    private const string PLAY_INTRO_KEY = "play_intro";
    private const string PLAY_SOUND = "sfx/snails_intro_tv";

    /// <summary>
    /// Subscribes before waiting so the callback is in place during the animation; each call adds
    /// one more subscriber.
    /// </summary>
    public IEnumerator WaitIntro(Action onStartTransparency)
    {
        OnStartTransparency += onStartTransparency;
        yield return _animator.SetTriggerAndWait(PLAY_INTRO_KEY, LOCKING_BOOL);
        Destroy(gameObject);
    }

    private void StartTransparency()
    {
        if (OnStartTransparency != null)
        {
            OnStartTransparency();
        }
    }

    private void PlaySound()
    {
        App.Instance.SoundPlayer.PlaySound(PLAY_SOUND);
    }
}
