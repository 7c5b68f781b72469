/*
 * Emits coin particles from a left or right position and fills a bonus bar as they die. Start
 * subscribes to the first Playground event of the particle system. Each death queues an action
 * that adds _oneCoinWeight to both fill images and triggers the bonus animator. Update runs and
 * clears the queue each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ParticlePlayground;

public class ParticlesSpawner : MonoBehaviour
{
    [SerializeField]
    PlaygroundParticlesC _particle = null;
    [SerializeField]
    Animator _bousAnimator = null;
    [SerializeField]
    Vector3 _leftPosition = Vector3.zero;
    [SerializeField]
    Vector3 _rightPosition = Vector3.zero;
    /// <summary>
    /// Fill added per dying particle: about 90 deaths take a bar from 0 to roughly 1, and
    /// Image.fillAmount stays within 0 to 1.
    /// </summary>
    [SerializeField]
    float _oneCoinWeight = 0.0111f; 
    [SerializeField]
    Image _backFill = null;
    [SerializeField]
    Image _frontFill = null;

    private const String COMING_PARTICLE = "coming_particle";
    readonly List<Action> _delayedActions = new List<Action>();

    public void Start()
    {
        var playeventParticles = PlaygroundC.GetEvent(0, _particle);
        playeventParticles.particleEvent += OnParticleDied;
    }

    /// <summary>
    /// Sets the emitter position by side and the particle count for this burst, then activates and
    /// emits it.
    /// </summary>
    public void SpawnParticles(Vector2 postion, int ballsCount, bool left = false)
    {
        if (left)
        {
            _particle.transform.localPosition = _leftPosition;
        }
        else
        {
            _particle.transform.localPosition = _rightPosition;
        }
        _particle.particleCount = ballsCount;

        _particle.gameObject.SetActive(true);
        _particle.Emit(true);
    }

    void OnParticleDied(PlaygroundEventParticle particle)
    {
        // Death events only queue the bar update; the fill and the animator trigger are applied in
        // Update.
        _delayedActions.Add(() =>
        {
            _backFill.fillAmount += _oneCoinWeight;
            _frontFill.fillAmount += _oneCoinWeight;
            _bousAnimator.SetTrigger(COMING_PARTICLE);
        });
    }

    public void Update()
    {
        // Every queued action runs once, and the list is cleared after the loop so each death
        // fills the bar a single time.
        if (_delayedActions.Count > 0)
        {
            foreach (var action in _delayedActions)
            {
                action();
            }
            _delayedActions.Clear();
        }
    }
}
