/*
 * Runs the device side of a speaking game. After the intro, each round ShowNextCardOnScreen puts
 * the next object on the card and WaitUserInteraction waits for the mic button. A success or fail
 * animation follows, with a reload between rounds. A PeachCharacter, built in AssignGameElements
 * from the object count, advances one state per success and plays talk and tap reactions. Ready is
 * false until the intro finishes and while a fail animation plays. Clear stops the background
 * coroutines and drops the tap handler.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class TeslaController : MonoBehaviour
    {
        [SerializeField] private Animator _deviceAnimator;
        [SerializeField] private TeslaCard _card;
        [SerializeField] private Tappable _micButton;
        [SerializeField] private Animator _peachAnimator;
        [SerializeField] private Animator _eggAnimator;
        [SerializeField] private Transform _eggParticlesPlaceholder;
        [SerializeField] private Transform _cannonParticlesPlaceholder;
        [SerializeField] private Tappable _peachTappable;
        [SerializeField] private Transform _micPlaceholder;
        [SerializeField] private Animator _introAnimator;
        private InteractiveObject _currentGameElement;
        private List<InteractiveObject> _objects;
        private PeachCharacter _peachCharacter;

        private Coroutine _shootCoroutine;
        private int _objectIndex;
        private Coroutine _peachSayCoroutine;

        private const string SOUND_INTRO = "sfx/tesla_intro";
        private const string SOUND_NEW_ROUND = "sfx/tesla_new_round";
        private const string SOUND_FAIL = "sfx/tesla_fail";
        private const string SOUND_SUCCESS = "sfx/tesla_success";
        
        public TeslaCard Card
        {
            get { return _card; }
        }

        public InteractiveObject LastClickedObject { get; private set; }
        
        public bool MicClicked { get; private set; }

        public Transform MicPlaceholder
        {
            get { return _micPlaceholder; }
        }

        public bool Ready { get; private set; }

        public Tappable DisplayObject
        {
            get { return _micButton; }
        }

        public bool TutorialActive
        {
            set { _deviceAnimator.SetBool("tutorial", value); }
        }

        public IEnumerator WaitForMachineAppear()
        {
            App.Instance.SoundPlayer.PlaySound(SOUND_INTRO);

            // On narrow screens, intro layer 1 gets full weight before the intro trigger fires, so
            // that layer's version of the intro plays.
            if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.Narrow)
            {
                _introAnimator.SetLayerWeight(1, 1);
            }
            yield return _introAnimator.SetTriggerAndWait("play_intro", "intro_exit");
            
            Ready = true;
            // The intro Animator is disabled after it reaches intro_exit, so it no longer drives
            // its targets.
            _introAnimator.enabled = false;

            App.Instance.SoundPlayer.PlaySound(SOUND_NEW_ROUND);
            yield return _deviceAnimator.SetTriggerAndWait("start", "appear_wait");
        }

        public void AssignGameElements(List<InteractiveObject> objects)
        {
            _objects = objects;
            // Must run before ShowNextCardOnScreen, a success or a tap, since these use _objects
            // or _peachCharacter. The handler is added with +=, so calling this twice without
            // Clear subscribes it twice.
            _peachCharacter = new PeachCharacter(_eggAnimator, _peachAnimator, _objects.Count);
            _peachTappable.OnSubmitAction += OnCharacterTapped;
        }

        public void ShowNextCardOnScreen()
        {
            TutorialActive = false;
            // Callers must stop after _objects.Count rounds; the next call would index past the
            // list and throw.
            _currentGameElement = _objects[_objectIndex];
            _card.ApplyObject(_currentGameElement.GameObject);
            _objectIndex++;
        }

        public IEnumerator WaitUserInteraction()
        {
            _deviceAnimator.SetTrigger("tap_indication");
            // Layer 1 shows the tap indication during the wait and is set back to zero weight once
            // the tap arrives.
            _deviceAnimator.SetLayerWeight(1, 1);
            var waiter = new WaitForTappableClick(new [] { _micButton }, false);
            yield return waiter;
            _deviceAnimator.SetLayerWeight(1, 0);
            Tappable tp = waiter.Current;
            LastClickedObject = _currentGameElement;
            MicClicked = false;
            // LastClickedObject is always the current element. MicClicked records whether the
            // returned tappable is the mic button, the only one passed to the waiter.
            if(tp == _micButton)
            {
                MicClicked = true;
            }
        }

        public IEnumerator WaitForCharacterStartupAppearence()
        {
            yield return true;
        }

        public IEnumerator WaitPlaySuccess()
        {
            // The shoot watcher runs in parallel and polls the shoot_start bool, while this
            // coroutine waits for the word animation to reach wait_shoot_ready.
            _shootCoroutine = StartCoroutine(WaitShootStart());

            App.Instance.SoundPlayer.PlaySound(SOUND_SUCCESS);
            yield return _deviceAnimator.SetTriggerAndWait("say_word", "wait_shoot_ready");
            App.Instance.ParticlesManager.SpawnParticles("tesla_shoot", _eggParticlesPlaceholder.position);
            
            yield return _peachCharacter.AnimateToNextState();
            yield return new WaitForSeconds(1.0f);
        }

        public IEnumerator WaitReload()
        {
            App.Instance.SoundPlayer.PlaySound(SOUND_NEW_ROUND);
            yield return _deviceAnimator.SetTriggerAndWait("reload", "appear_wait");
            yield return new WaitForSeconds(0.3f);
        }

        public void Clear()
        {
            // Each background coroutine sets its own field to null when it ends, so these checks
            // skip ones that have already finished.
            if(_shootCoroutine != null)
            {
                StopCoroutine(_shootCoroutine);
            }
            
            // Assigning null removes every subscriber, not only OnCharacterTapped.
            _peachTappable.OnSubmitAction = null;
            if (_peachSayCoroutine != null)
            {
                StopCoroutine(_peachSayCoroutine);
            }
        }

        public void AnimatePhraseRepeat(float startDelay, float duration)
        {
            // A second call overwrites _peachSayCoroutine without stopping the first one, so Clear
            // stops only the latest.
            _peachSayCoroutine =StartCoroutine(PlaySayAnimation(startDelay, duration));
        }

        public void PlayFailAnimation()
        {
            StartCoroutine(WaitFailAnimationEnd());
        }

        private IEnumerator WaitFailAnimationEnd()
        {
            // Ready stays false until the animation reaches fail_exit, so callers polling it wait
            // before starting the next round.
            Ready = false;
            App.Instance.SoundPlayer.PlaySound(SOUND_FAIL);
            yield return _deviceAnimator.SetTriggerAndWait("show_fail", "fail_exit");
            Ready = true;
        }

        private IEnumerator PlaySayAnimation(float startDelay, float duration)
        {
            yield return new WaitForSeconds(startDelay);
            _peachCharacter.PlayPeachSayAnimation();
            yield return new WaitForSeconds(duration);
            _peachCharacter.StopPeachSayAnimation();
            _peachSayCoroutine = null;
        }

        private IEnumerator WaitShootStart()
        {
            string key = "shoot_start";
            // Yields once per frame until the Animator sets the bool. It then resets the bool so
            // the next shot waits again and spawns the cannon particles.
            while (!_deviceAnimator.GetBool(key))
            {
                yield return true;
            }
            _deviceAnimator.SetBool(key, false);
            App.Instance.ParticlesManager.SpawnParticles("tesla_shoot_2", _cannonParticlesPlaceholder.position);
            _shootCoroutine = null;
        }

        private void OnCharacterTapped(Tappable tappableObject, Gesture gesture)
        {
            _peachCharacter.PlayCharacterTapped();
        }
    }
}
