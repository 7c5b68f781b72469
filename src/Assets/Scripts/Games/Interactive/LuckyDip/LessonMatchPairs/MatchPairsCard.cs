/*
 * Drives one match-pairs card through named Animator triggers. A picture object is placed under
 * the dummy transform and tagged with a word ID, and callers then fire fly-in, turn, hint, win and
 * fail animations. FaceVisible is kept in code alongside the turn triggers rather than read back
 * from the Animator. A demonstration moves the card toward a target along one curve and back to
 * its recorded start along another.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class MatchPairsCard : MonoBehaviour
    {
        [SerializeField] private Transform _dummy;
        [SerializeField] private Animator _animator;
        [SerializeField] private Tappable _tappable;
        [SerializeField] private AnimationCurve _moveCardToCenter;
        [SerializeField] private AnimationCurve _moveCardFromCenter;
        private string _wordID;
        private Vector3 originalPosition;

        public bool FaceVisible { get; set; }

        public Tappable Tappable
        {
            get { return _tappable; }
        }

        public string WordID
        {
            get { return _wordID; }
        }

        public Vector3 ParticlePosition
        {
            get { return _dummy.transform.position; }
        }

        /// <summary>
        /// Snaps the picture to the dummy's origin with identity rotation and unit scale, replacing
        /// whatever layout it had. Rebind then resets the Animator, so a reused card starts again
        /// from its default state.
        /// </summary>
        public void ApplyObject(GameObject cardPictureGameObject, string wordID)
        {
            Transform objTransform = cardPictureGameObject.transform;
            objTransform.parent = _dummy;
            objTransform.localPosition = Vector3.zero;
            objTransform.localRotation = Quaternion.identity;
            objTransform.localScale = Vector3.one;
            
            cardPictureGameObject.SetActive(true);
            _wordID = wordID;

            _animator.Rebind();
        }

        private void PlayTap()
        {
            _animator.SetTrigger("tap");
        }

        private void PlayWrong()
        {
            _animator.SetTrigger("win");
        }

        private void PlayCorrect()
        {
        }

        public void PlayIdle()
        {
            _animator.SetTrigger("blink");
        }

        public void PlayVoice()
        {
            _animator.SetTrigger("voice");
        }

        public void PlayShowOnTable()
        {
            // A card that flies in has FaceVisible false, so callers treat a new card as face down
            // until RotateTowards runs.
            FaceVisible = false;
            _animator.SetTrigger("fly_in");
        }

        public void PlayHideFromTable()
        {
            _animator.SetTrigger("blow_up");
        }

        /// <summary>
        /// When waitAnimationEnd is true, the coroutine waits through SetTriggerAndWait for
        /// wait_rotate_face; otherwise it fires the trigger and ends at once. FaceVisible is set
        /// before either branch, so it already reads true while the turn plays.
        /// </summary>
        public IEnumerator RotateTowards(bool waitAnimationEnd)
        {
            FaceVisible = true;
            if(waitAnimationEnd)
            {
                yield return _animator.SetTriggerAndWait("turn_face", "wait_rotate_face");
            }
            else
            {
                _animator.SetTrigger("turn_face");
            }
        }

        public void PlayHint()
        {
            _animator.SetTrigger("attention");
        }
        
        public IEnumerator RotateBackwards(bool waitAnimationEnd)
        {
            FaceVisible = false;
            if(waitAnimationEnd)
            {
                yield return _animator.SetTriggerAndWait("turn_back", "wait_rotate_back");
            }
            else
            {
                _animator.SetTrigger("turn_back");
            }
        }

        public IEnumerator WaitShowCorrect(Vector3 targetPosition)
        {
            Debug.Log("show win");
            yield return _animator.SetTriggerAndWait("win", "win_wait");
        }

        public IEnumerator WaitShowWrong(Vector3 targetPosition)
        {
            Debug.Log("show fail");
            yield return _animator.SetTriggerAndWait("fail", "fail_wait");
        }
        
        public IEnumerator StartDemonstration(Vector3 targetPosition)
        {
            // Stores the start point for EndDemonstration. Calling EndDemonstration first moves
            // the card toward the last stored value, which is Vector3.zero if nothing was stored.
            originalPosition = transform.position;
            _animator.SetTrigger("demonstrate");
            yield return WaitMove(targetPosition, _moveCardToCenter);
        }
        
        public IEnumerator EndDemonstration()
        {
            _animator.SetTrigger("end_demonstration");
            yield return WaitMove(originalPosition, _moveCardFromCenter);
        }

        /// <summary>
        /// Runs for the time of the curve's last key, so the curve needs at least one key or the
        /// index throws. Each frame lerps from the current position, not the start, so the card
        /// eases in and lands exactly only if the curve reaches 1. For example, a curve ending at
        /// 0.5 s runs about 30 frames at 60 fps.
        /// </summary>
        private IEnumerator WaitMove(Vector3 targetPosition, AnimationCurve curve)
        {
            float time = curve.keys[curve.length - 1].time;
            float timePassed = 0;
            while(timePassed < time)
            {
                float param = curve.Evaluate(timePassed);
                transform.position = Vector3.Lerp(transform.position, targetPosition, param);
                timePassed += Time.deltaTime;
                yield return null;
            }
        }
    }
}
