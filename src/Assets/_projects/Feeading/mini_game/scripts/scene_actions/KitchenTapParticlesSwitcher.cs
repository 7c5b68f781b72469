/*
 * Toggles the particle system on this object each time the required Tappable submits. The handler
 * is subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(Tappable))]
public class KitchenTapParticlesSwitcher:MonoBehaviour
{
    ParticleSystem _particleSystem;
    void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();

        GetComponent<Tappable>().OnSubmitAction += OnSubmitAction;
    }
    void OnDestroy()
    {
        GetComponent<Tappable>().OnSubmitAction -= OnSubmitAction;
    }

    private void OnSubmitAction(Tappable obj,Gesture gesture)
    {
        // A running system is stopped and a stopped one starts playing.
        if(_particleSystem.isPlaying)
        {
            _particleSystem.Stop();
        }
        else
        {
            _particleSystem.Play();
        }
    }
}
