/*
 * Animates a draggable letter in the ABC game through named Animator triggers: appearing at the
 * top or bottom, being picked and released, win and fail reactions, and colour and grayscale
 * transitions. While picked, it loops the letter's spoken sound, loaded from Resources, on a
 * dedicated audio channel. After each play ends it waits 0.8 s and replays, until a release or a
 * drop on the question stops it. A private colour flag stops colour and grayscale triggers from
 * being sent twice in a row. MoveTo flies the letter along a Bezier curve with one control point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Utils;

namespace Dramevio.PreSchool
{
    [ExecuteInEditMode]
    public class ABCGameLetter : ABCGameSymbol
    {
        private const string TAP_TRIGGER_NAME = "tap";
        private const string FLY_TRIGGER_NAME = "swipe";
        private const string COLLISION_TRIGGER_NAME = "collision";
        private const string WIN_TRIGGER_NAME = "win";
        private const string FAIL_TRIGGER_NAME = "fail";
        private const string APPEAR_ON_TOP_TRIGGER_NAME = "letters_top";
        private const string APPEAR_ON_BOTTOM_TRIGGER_NAME = "letters_bottom";
        private const string RELEASE_TRIGGER_NAME = "relise";
        private const string IDLE_TRIGGER_NAME = "idle";
        private const int IDLE_MAX_VALUE = 5;

        [SerializeField]
        private BoxCollider _boxCollider;
        [SerializeField]
        private Color _bloodParticlesColor;

        public bool AppearOnBottom { private get; set; }
        
        /// <summary>
        /// Starts true, so the first grayscale call on a fresh letter always sends its trigger.
        /// </summary>
        private bool color = true;

        public Rect Rect
        {
            // Built from the collider's center and size, which are in the collider's local space,
            // not world space.
            get
            {
                return new Rect()
                {
                    center = _boxCollider.center,
                    size = _boxCollider.size,
                };
            }
        }

        public Color DestroyParticlesColor { get { return _bloodParticlesColor; } }

        public override IEnumerator PlayRoundWin(bool waitForComplete)
        {
            if (waitForComplete)
            {
                yield return _animator.SetTriggerAndWait(WIN_TRIGGER_NAME, "win_exit");
            }
            else
            {
                _animator.SetTrigger(WIN_TRIGGER_NAME);
            }
        }

        public IEnumerator PlayWinJumpAnimation(float scaleTo)
        {
            // The scale change runs in parallel over 0.1 s and overlaps the jump animation.
            if (transform.lossyScale.x != scaleTo)
            {
                StartCoroutine(ScaleTo(scaleTo));
            }
            
            App.Instance.SoundPlayer.PlaySound("sfx/abc_right");

            yield return _animator.SetTriggerAndWait("win_jump", "win_jump_exit");

        }

        public void OnPick()
        {
            PlaySayPhrase();
            _animator.SetTrigger(TAP_TRIGGER_NAME);
        }

        public void OnRelease()
        {
            StopSayingPhrase();
            _animator.SetTrigger("release");
            // Clearing the tap trigger stops a tap that was set but never consumed from replaying
            // after release.
            _animator.ResetTrigger(TAP_TRIGGER_NAME);
        }

        public override IEnumerator PlayAppearence(bool waitForEnd)
        {
            string appearTrigger = APPEAR_ON_TOP_TRIGGER_NAME;

            if (AppearOnBottom)
            {
                appearTrigger = APPEAR_ON_BOTTOM_TRIGGER_NAME;
            }
            else
            {
                // Only the top appearance zeroes the desaturate layer; bottom letters keep its
                // current weight.
                _animator.SetLayerWeight(_animator.GetLayerIndex("Desaturate_layer"), 0f);
            }

            MakeGrayscale(true);

            if (waitForEnd)
            {
                yield return _animator.SetTriggerAndWait(appearTrigger, "letter_appear_exit");
            }
            else
            {
                _animator.SetTrigger(appearTrigger);
            }

            // Clears a drop-on-question trigger left over from earlier so it cannot fire on the
            // newly shown letter.
            _animator.ResetTrigger("drop_on_question");
        }

        public override void OnPlayerPickedLetter()
        {
            _animator.SetBool("other_letter_select", true);
        }

        public override void OnPlayerReleasedOtherLetter()
        {
            _animator.SetBool("other_letter_select", false);
        }

        public override void OnPlayerDroppedWrongLetter()
        {
            _animator.SetBool("other_letter_select", false);
            _animator.SetTrigger(FAIL_TRIGGER_NAME);
            MakeGrayscale(false);
        }

        public void PlayDestroy()
        {
            _animator.SetTrigger("destroy");
        }

        public void EnableCollider(bool enable)
        {
            _boxCollider.enabled = enable;
        }

        public void OnDroppedOverQuestion()
        {
            StopSayingPhrase();
            _animator.SetTrigger("drop_on_question");
        }

        private AudioClip _letterPhrase;
        private BezierCurveMove _moveCurve;
        private bool _isPlayingPhrase;

        public IEnumerator MoveTo(Vector3 targetPosition, float duration = 0)
        {
            // A zero duration teleports the letter instead of animating.
            if (duration == 0)
            {
                transform.position = targetPosition;
                yield break;
            }

            if (_moveCurve == null)
            {
                // The curve mover is added once on first use and reused afterwards.
                _moveCurve = gameObject.AddComponent<BezierCurveMove>();
            }
            _moveCurve.SetMoveTime(duration);
            Vector3 controlPoint;
            // The control point sits 10 units past the target, on the side away from the start, at
            // half the height difference. Example: a start of (20,4,0) and a target of (0,0,0)
            // give a control point of (-10,2,0).
            if (this.transform.position.x > targetPosition.x)
            {
                controlPoint = new Vector3(targetPosition.x - 10, (transform.position.y - targetPosition.y) / 2, targetPosition.z);
            }
            else
            {
                controlPoint = new Vector3(targetPosition.x + 10, (transform.position.y - targetPosition.y) / 2, targetPosition.z);
            }
            yield return _moveCurve.StartMove(transform, transform.position, targetPosition, new List<Vector3> { controlPoint });
        }

        public override IEnumerator PlaySayWord(bool waitForEnd)
        {
            if (!waitForEnd)
            {
                _animator.SetTrigger("say_word");
                yield break;
            }
            yield return _animator.SetTriggerAndWait("say_word", "say_word_exit");
        }

        public void MakeColor()
        {
            if (color)
            {
                return;
            }
            color = true;
            _animator.SetTrigger("to_color");
        }

        public void MakeGrayscale(bool fast)
        {
            if (!color)
            {
                return;
            }
            color = false;
            if (fast)
            {
                _animator.SetTrigger("to_grayscale_fast");
            }
            else
            {
                _animator.SetTrigger("to_grayscale");
            }
        }

        private void PlaySayPhrase()
        {
            // Stops the clip already playing so two plays of the phrase never overlap.
            if (_isPlayingPhrase)
            {
                App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Stop();
            }
            if (_letterPhrase == null)
            {
                // Loaded once by the uppercase symbol and then cached for later plays.
                _letterPhrase = Resources.Load<AudioClip>($"Sounds/abc_letters/{char.ToUpper(CharSymbol)}");
            }
            _isPlayingPhrase = true;
            // The completion callback schedules the next repeat.
            App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Play(_letterPhrase, false, () => StartCoroutine(PlaySoundCoroutine()));
        }

        private IEnumerator PlaySoundCoroutine()
        {
            // The flag is checked before and after the pause, so a stop during the 0.8 s wait
            // cancels the replay.
            if (_isPlayingPhrase)
            {
                yield return new WaitForSeconds(0.8f);
                if (_isPlayingPhrase)
                {
                    PlaySayPhrase();
                }
            }
        }

        private void StopSayingPhrase()
        {
            if (!_isPlayingPhrase)
            {
                return;
            }
            App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Stop();
            _isPlayingPhrase = false;
        }

        private IEnumerator ScaleTo(float targetScale)
        {
            float duration = 0.1f;
            float startTime = Time.time;
            float startScale = transform.localScale.x;

            // Converts the world-scale target into a local scale. Example: a lossy scale of 2 and
            // a target of 3 give a local target of 1.5.
            targetScale /= transform.lossyScale.x;

            while (Time.time - startTime < duration)
            {
                float scale = Mathf.Lerp(startScale, targetScale, (Time.time - startTime) / duration);
                transform.localScale = new Vector3(scale, scale, scale);
                yield return null;
            }
        }

    }
}
