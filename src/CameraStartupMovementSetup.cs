/*
 * Keeps the animator off from Awake until WaitCameraSetup plays the animation picked by the
 * current screen aspect, then optionally switches it off again.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;

public class CameraStartupMovementSetup : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private bool _disableAnimatorOnComplete = true;

    private bool _wasSetup;

    private void Awake()
    {
        _animator.enabled = false;
    }

    public IEnumerator WaitCameraSetup()
    {
        // Once a run has completed, later calls end immediately.
        if (_wasSetup) yield break;
        _animator.enabled = true;
        yield return _animator.SetTriggerAndWait(AppSettings.Instance.ScreenAspect.ToString(), "aspect_setup_exit");
        _animator.enabled = !_disableAnimatorOnComplete;
        _wasSetup = true;
    }
}
