/*
 * Plays extra scenery animations. A looping coroutine fires a random trigger from a list at random
 * intervals, and taps on an attached Tappable fire a random tap trigger. Idle triggers only fire
 * while IdleActionsActive is set, and setting that property also enables or disables the Tappable,
 * so the lesson switches both on and off together. ResetObject stops the loop, restarts the
 * animator by toggling its GameObject, and starts a fresh loop.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class AdditionalAnimatedObject : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private string[] _randomTriggersList;
        [SerializeField]
        private float _randomMinInterval;
        [SerializeField]
        private float _randomMaxInterval;
        [SerializeField]
        private string[] _tapTriggers;
        [SerializeField]
        private Tappable _tapable;

        private Coroutine _randomIdleCoroutine;
        private bool _idleActionsActive = false;

        public bool IdleActionsActive { get{ return _idleActionsActive; }
            set
            {
                _idleActionsActive = value;
                if (_tapable != null)
                {
                    _tapable.enabled = value;
                }
            }
        }

        private void Awake()
        {
            // The loop starts here even though actions are off by default; it simply skips
            // triggers until IdleActionsActive becomes true.
            if (_randomTriggersList.Length > 0)
            {
                _randomIdleCoroutine = StartCoroutine(PlayRandomIdleAnimation());
            }

            if (_tapable != null && _tapTriggers.Length > 0)
            {
                _tapable.OnSubmitAction += OnTap;
            }
        }

        public void ResetObject()
        {
            // Writes the field rather than the property, so the Tappable's enabled state is left
            // unchanged.
            _idleActionsActive = false;

            if(_randomIdleCoroutine != null)
            {
                StopCoroutine(_randomIdleCoroutine);
            }
            // Deactivating and reactivating the animator's GameObject sends the Animator back to
            // its starting state before the loop resumes.
            _animator.gameObject.SetActive(false);
            _animator.gameObject.SetActive(true);
            if (_randomTriggersList.Length > 0)
            {
                _randomIdleCoroutine = StartCoroutine(PlayRandomIdleAnimation());
            }
        }

        private void OnTap(Tappable tapable, Gesture gesture)
        {
            // The integer Random.Range excludes its upper bound, so the index always falls within
            // 0 to Length - 1.
            _animator.SetTrigger(_tapTriggers[Random.Range(0, _tapTriggers.Length)]);
        }

        private IEnumerator PlayRandomIdleAnimation()
        {
            while (true)
            {
                var wait = Random.Range(_randomMinInterval, _randomMaxInterval);

                // The wait comes before the check, so the first trigger comes at least
                // _randomMinInterval seconds after start. Switching actions on during a wait takes
                // effect at the next tick.
                yield return new WaitForSeconds(wait);
                if (_idleActionsActive)
                {
                    _animator.SetTrigger(_randomTriggersList[Random.Range(0, _randomTriggersList.Length)]);
                }
            }
        }

        private void OnDestroy()
        {
            if(_randomIdleCoroutine != null)
            {
                StopCoroutine(_randomIdleCoroutine);
            }
        }
    }
}
