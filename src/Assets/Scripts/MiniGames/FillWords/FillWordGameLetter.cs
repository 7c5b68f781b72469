/*
 * Drives one letter of the fill-word game through its Animator: appearance, pick and release,
 * wrong-drop and win reactions, and switches between color and grayscale. Picking starts a spoken
 * phrase for the letter that repeats with a 0.8 s pause until release stops it. PlaySayPhrase, the
 * end-of-clip callback and StopSayingPhrase share the _isPlayingPhrase flag to control this loop.
 * Moves go either straight to the target or along a Bezier curve whose mover component is added on
 * first use. The color flag keeps the to_color and grayscale triggers from firing twice in a row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class FillWordGameLetter : MonoBehaviour
    {
        [SerializeField] private BoxCollider _boxCollider;
        [SerializeField] private char _symbol;
        [SerializeField] protected Animator _animator;

        /// <summary>
        /// Loaded on the first pick and kept for later picks.
        /// </summary>
        private AudioClip _letterPhrase;
        
        private BezierCurveMove _moveCurve;
    
        /// <summary>
        /// True from the start of a phrase until release; the replay coroutine checks it both
        /// before and after its pause.
        /// </summary>
        private bool _isPlayingPhrase = false;
        private const string APPEAR_ON_TOP_TRIGGER_NAME = "letters_top";
        private const string APPEAR_ON_BOTTOM_TRIGGER_NAME = "letters_bottom";
        /// <summary>
        /// Starts true, so MakeColor does nothing until MakeGrayscale has run once.
        /// </summary>
        private bool color = true;
        //prop
        public bool AppearOnBottom { private get; set; }
    
        public char CharSymbol { get { return _symbol; } }
        
        /// <summary>
        /// Built from the collider's size and center, which BoxCollider gives in local space, so
        /// this rectangle is local, not world.
        /// </summary>
        public Rect Rect
        {
            get
            {
                return new Rect()
                {
                    size = _boxCollider.size,
                    center = _boxCollider.center
                };
            }
        }
    
        //funcs
        public IEnumerator PlayRoundWin(bool waitForComplete)
        {
            // With waitForComplete the caller is held on the helper that sets "win" with
            // "win_exit" as its exit name; otherwise the trigger fires and the coroutine ends at
            // once.
            if(waitForComplete)
            {
                yield return _animator.SetTriggerAndWait("win", "win_exit");
            }
            else
            {
                _animator.SetTrigger("win");
            }
        }
    
        public void OnPick()
        {
            PlaySayPhrase();
            _animator.SetTrigger("tap");
        }
    
        public void OnRelease()
        {
            StopSayingPhrase();
            _animator.SetTrigger("release");
            // Animator triggers stay set until consumed, so a pending tap is cleared here and
            // cannot fire after release.
            _animator.ResetTrigger("tap");
        }
    
        public IEnumerator PlayAppearence(bool waitForEnd)
        {
            string appearTrigger = APPEAR_ON_TOP_TRIGGER_NAME;
            if (AppearOnBottom)
            {
                appearTrigger = APPEAR_ON_BOTTOM_TRIGGER_NAME;
            }
            else
            {
                // Top letters get the desaturation layer weight set to 0; bottom letters keep
                // whatever weight the layer already has.
                _animator.SetLayerWeight(_animator.GetLayerIndex("Desaturate_layer"), 0);
            }
            // Fast switch, so the letter appears already gray; it does nothing if the letter is
            // gray already.
            MakeGrayscale(true);
        
            if(waitForEnd)
            {
                yield return _animator.SetTriggerAndWait(appearTrigger, "letter_appear_exit");
            }
            else
            {
                _animator.SetTrigger(appearTrigger);
            }
        
            // Cleared after appearing so an unconsumed drop_on_question trigger does not fire on
            // the new letter.
            _animator.ResetTrigger("drop_on_question");
        }
    
        public void OnPlayerPickedLetter()
        {
            // A bool, not a trigger: it stays set until OnPlayerReleasedOtherLetter or a wrong
            // drop clears it.
            _animator.SetBool("other_letter_select", true);
        
        }
    
        public void OnPlayerReleasedOtherLetter()
        {
            _animator.SetBool("other_letter_select", false);
        }
    
        public void OnPlayerDroppedWrongLetter()
        {
            _animator.SetBool("other_letter_select", false);
            _animator.SetTrigger("fail");
            // A wrong drop fades to gray slowly, unlike the fast switch used on appearance.
            MakeGrayscale(false);
        }
    
        public void EnableCollider(bool enable)
        {
            _boxCollider.enabled = enable;
        }
    
        public void MakeColor()
        {
            if(color)
            {
                return;
            }
            color = true;
            _animator.SetTrigger("to_color");
        }

        public void MakeGrayscale(bool fast)
        {
            if(!color)
            {
                return;
            }
            color = false;
            if (fast)
                _animator.SetTrigger("to_grayscale_fast");
            else
                _animator.SetTrigger("to_grayscale");
        }

        public IEnumerator MoveTo(Vector3 targetPosition, float duration = 0f)
        {
            // Zero duration teleports the letter, and the coroutine ends without waiting a frame.
            if(duration == 0)
            {
                transform.position = targetPosition;
            }
            else
            {
            
                // The curve mover is added once and reused by later moves.
                if(this._moveCurve == null)
                    this._moveCurve = gameObject.AddComponent<BezierCurveMove>();
        
                this._moveCurve.SetMoveTime(duration);

                Vector3 controlPoint;
                
                // The control point sits 10 units past the target on the side away from the start,
                // with y at half the vertical difference. For example, a move from (5,4,0) to
                // (0,2,0) gives (-10,1,0).
                if(this.transform.position.x > targetPosition.x)
                {
                    controlPoint = new Vector3(targetPosition.x - 10, (transform.position.y - targetPosition.y)/2, targetPosition.z);
                }
                else
                {
                    controlPoint = new Vector3(targetPosition.x + 10, (transform.position.y - targetPosition.y)/2, targetPosition.z);
                }
                yield return this._moveCurve.StartMove(this.transform, transform.position, targetPosition , new List<Vector3>(){controlPoint});
            }
        }

        private IEnumerator PlaySoundCoroutine()
        {
            if (_isPlayingPhrase)
            {
                // This is the pause between repeats. The flag is checked again afterwards because
                // release may come during the wait.
                yield return new WaitForSeconds(0.8f);

                if(_isPlayingPhrase)
                {
                    PlaySayPhrase();
                }
            }

        }  
    
        private void PlaySayPhrase()
        {
            // A new pick while a phrase is playing stops the shared letter channel first.
            if (this._isPlayingPhrase)
            {
                App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Stop();
            }
        
            if(this._letterPhrase == null)
            {
                // The clip path uses the upper-case symbol, so 'a' loads Sounds/abc_letters/A.
                this._letterPhrase = Resources.Load<AudioClip>(string.Format("Sounds/abc_letters/{0}", Char.ToUpper(this.CharSymbol)));
            }
        
            this._isPlayingPhrase = true;
            // The end callback starts the pause-and-replay coroutine, which calls back here, so
            // the phrase loops until _isPlayingPhrase is cleared.
            App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Play(this._letterPhrase, false, () => 
                { 
                    StartCoroutine(PlaySoundCoroutine());
                }
                );
        }
    
        private void StopSayingPhrase()
        {
            if (_isPlayingPhrase)
            {
                // Stops the channel only when a phrase was started here, so the shared channel is
                // left alone otherwise.
                App.Instance.AudioManager.GetCustomChannel("audiochannel_letter").Stop();
                _isPlayingPhrase = false;
            }
        }
    }
}
