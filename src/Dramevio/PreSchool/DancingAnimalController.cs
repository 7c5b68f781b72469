/*
 * Runs a coin-tapping dance minigame as coroutines. Init must supply the particle spawner, bonus
 * bar and animal before PlayGame or PlayARGame starts. PlayGame starts the dance music and the
 * animal's welcome, then repeats PlayRound until enough taps have succeeded. Each round places the
 * coin button on a side chosen by GetNextSide and waits for either a tap or a timeout. The last
 * success runs FinalAnimation, which waits on a fade tappable. PlayARGame hides the button and
 * only cycles the animal's simple animations.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.PreSchool.AR;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class DancingAnimalController : MonoBehaviour
    {
        #region BaseBehaviour
        /// <summary>
        /// Local X of the coin button for each side; the left side defaults to 0.
        /// </summary>
        [SerializeField] private float _rightPositionX = 2f;
        [SerializeField] private float _leftPositionX;
        [SerializeField] private float _preRoundLenght = 4f;
        [SerializeField] private float _roundLenght = 10f;
        /// <summary>
        /// Counts successful taps, not rounds played: a missed round repeats without adding to the
        /// total.
        /// </summary>
        [SerializeField] private int _roundsCount = 15;
        /// <summary>
        /// Seconds the coin waits for a tap before the round counts as missed.
        /// </summary>
        [SerializeField] private float _coinWeitingTime = 5f;
        [SerializeField] private int _coinsCount = 20;
        [SerializeField] private Tappable _finalFadeTappable;
        private DancingAnimal _dancingAnimal;
        private BezierCurveMove _bonusBar;
        private ParticlesSpawner _particlesSpawner;
        private int _successRounds;
        /// <summary>
        /// Last side chosen and how many times in a row it repeated; GetNextSide reads and updates
        /// both.
        /// </summary>
        private bool _currentSide = true;
        private byte _numberSameSides;

        private const string START_ROUND_KEY = "show";
        private const string TAP_KEY = "tap";
        private const string NOT_TAP_KEY = "not_tap";
        private const string END_TAP_ANIMATION_BOOL = "tap_end";
        private const byte SAME_SIDES_COUNT = 3;

        public void Init(ParticlesSpawner particlesSpawner, BezierCurveMove bonusBar, DancingAnimal dancingAnimal)
        {
            _particlesSpawner = particlesSpawner;
            _bonusBar = bonusBar;
            _dancingAnimal = dancingAnimal;
        }

        public IEnumerator PlayGame()
        {
            // The dance track starts only in the callback, after the playlist has stopped.
            MusicPlaylistManager.StopPlaylist(() =>
            {
                App.Instance.AudioManager.MusicChannel.Volume = 1f;
                App.Instance.AudioManager.MusicChannel.Play(_dancingAnimal.MusicForDance, loop: true);
            });

            yield return _dancingAnimal.Welcome();
            yield return new WaitForSeconds(_preRoundLenght);

            while (_successRounds < _roundsCount)
            {
                yield return StartCoroutine(PlayRound());
            }
            
            yield return _dancingAnimal.PlayFinalAnimalAnimation();
        }

        public IEnumerator PlayARGame()
        {
            MusicPlaylistManager.StopPlaylist(() =>
            {
                App.Instance.AudioManager.MusicChannel.Volume = 1f;
                App.Instance.AudioManager.MusicChannel.Play(_dancingAnimal.MusicForDance, loop: true);
            });

            _dancingAnimal.ButtonTransform.gameObject.SetActive(false);
            yield return _dancingAnimal.Welcome();
            yield return new WaitForSeconds(_preRoundLenght);
            // Each of the animal's animations plays once, held for one round length.
            for (int i = 0; i < _dancingAnimal.NumberOfAnimations; i++)
            {
                _dancingAnimal.PlayAnimalSimpleAnimation();
                yield return new WaitForSeconds(_roundLenght);
            }

            yield return new WaitForSeconds(2.5f);
        }

        private IEnumerator PlayRound()
        {
            var newSide = GetNextSide();
            var btnTransform = _dancingAnimal.ButtonTransform;
            var curPos = btnTransform.localPosition;
            var curScale = btnTransform.localScale;
            // A false side puts the button at the right X with X scale mirrored to -1; a true side
            // puts it at the left X with X scale 1.
            btnTransform.localScale = new Vector3(!newSide ? -1 : 1, curScale.y, curScale.z);
            btnTransform.localPosition = new Vector3(!newSide ? _rightPositionX : _leftPositionX, curPos.y, curPos.z);
            yield return new WaitForSeconds(0.45f);

            _dancingAnimal.ButtonAnimator.SetTrigger(START_ROUND_KEY);
            App.Instance.SoundPlayer.PlaySound("sfx/dancing_coin_apear");
            var waitTap = new WaitForTappableClick(_dancingAnimal.GetTappables());
            var waitTime = new WaitTime(_coinWeitingTime);
            // WaitSome resumes when either wait finishes, so the IsDone checks below decide
            // whether the round was a tap or a timeout.
            yield return new WaitSome(waitTime, waitTap);
            if (waitTap.IsDone)
            {
                _successRounds++;
                // The tap that reaches the target skips the normal reward and goes straight to the
                // final sequence.
                if (_successRounds != _roundsCount)
                {
                    _dancingAnimal.PlayAnimalSimpleAnimation();
                    // The direction flag uses !newSide, matching the button mirroring above.
                    _particlesSpawner.SpawnParticles(_dancingAnimal.ButtonTransform.position, _coinsCount, !newSide);
                    App.Instance.SoundPlayer.PlaySound("sfx/dancing_coin_tap");
                    yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(TAP_KEY, END_TAP_ANIMATION_BOOL);
                    yield return new WaitForSeconds(_roundLenght);
                }
                else
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/dancing_final_dance");
                    yield return FinalAnimation(newSide);
                }
            }
            else if (waitTime.IsDone)
            {
                // A missed round only plays the miss animation, and the loop in PlayGame then
                // tries again.
                yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(NOT_TAP_KEY, END_TAP_ANIMATION_BOOL);
            }
        }

        private IEnumerator FinalAnimation(bool newSide)
        {
            // The animal's final tap runs as a separate coroutine alongside the button and bar
            // animations.
            StartCoroutine(_dancingAnimal.PlayFinalTap());            
            if (_particlesSpawner != null)
            {
	            _particlesSpawner.SpawnParticles(_dancingAnimal.ButtonTransform.position, _coinsCount, !newSide);
            }

            yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(TAP_KEY, END_TAP_ANIMATION_BOOL);
            // Stays null when there is no bonus bar, which also skips the closing bar trigger.
            Animator barAnimator = null;
            if (_bonusBar != null)
            {
                barAnimator = _bonusBar.GetComponentInChildren<Animator>();
                yield return barAnimator.SetTriggerAndWait("full_progres", "wait");
                yield return _bonusBar.StartMove();
            }

            // The fade tappable is active only while the code waits for the closing tap.
            _finalFadeTappable.gameObject.SetActive(true);
            yield return new WaitForTappableClick(new List<Tappable> {_finalFadeTappable});
            App.Instance.SoundPlayer.PlaySound("sfx/dancing_final_tap");
            _finalFadeTappable.gameObject.SetActive(false);

            if (barAnimator != null)
            {
                yield return barAnimator.SetTriggerAndWait(TAP_KEY,"wait");
            }
        }

        private bool GetNextSide()
        {
            // The integer overload returns 0 or 1, so this is true for 1, about half the time.
            var newSide = Random.Range(0, 2) > 0.5f;
            // Example with SAME_SIDES_COUNT 3: after a switch to false the counter is 0. Three
            // more false draws raise it to 1, 2 and 3, and a fourth false draw is forced to true
            // with the counter reset. A side therefore shows at most four rounds in a row. The
            // first side after the initial true can only repeat three times.
            if (newSide != _currentSide)
            {
                _numberSameSides = 0;
            }
            else if (_numberSameSides >= SAME_SIDES_COUNT)
            {
                _numberSameSides = 0;
                newSide = !_currentSide;
            }
            else
            {
                _numberSameSides++;
            }

            _currentSide = newSide;

            return newSide;
        }
        #endregion
    }
}
