/*
 * Animates one lucky-dip card. The assigned object is placed under the dummy and given its slot
 * number; coroutines move the card toward a target on tap and back after a win. Winning sets
 * Selected, which the controller checks to ignore later taps on this card.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LuckyDeepCard : MonoBehaviour
    {
       [SerializeField] private Transform _dummy;
        [SerializeField] private Animator _animator;
        [SerializeField] private Tappable _tappable;
        [SerializeField] private AnimationCurve _moveCardToCenter;
        [SerializeField] private AnimationCurve _moveCardFromCenter;

        private Vector3 _originalPosion;

        public bool Selected { get; private set; }

        public Tappable Tappable
        {
            get { return _tappable; }
        }

        public Vector3 ParticlePosition
        {
            get { return _dummy.transform.position; }
        }

        /// <summary>
        /// The home point is read just after the object is parented, so it is the dummy's world
        /// position at that moment. WaitWin later moves the card's own transform to that point.
        /// </summary>
        public void ApplyObject(InteractiveObject obj, int slot)
        {
            Transform objTransform = obj.GameObject.transform;
            objTransform.parent = _dummy;
            objTransform.localPosition = Vector3.zero;
            objTransform.localRotation = Quaternion.identity;
            objTransform.localScale = Vector3.one;
            obj.GameObject.SetActive(true);
            obj.SectorId = slot;

            _originalPosion = objTransform.position;
        }

        private void PlayTap()
        {
            _animator.SetTrigger("tap");
        }

        private void PlayWin()
        {
            _animator.SetTrigger("win");
            // Selected becomes true as soon as the win starts, before the card has moved back.
            Selected = true;
        }

        public void PlayIdle()
        {
            _animator.SetTrigger("idle");
        }

        public void PlayVoice()
        {
            _animator.SetTrigger("voice");
        }

        public void PlayInactiveTap()
        {
            _animator.SetTrigger("tap_on_inactive");
        }

        public IEnumerator WaitShow(Vector3 targetPosition)
        {
            PlayTap();
            yield return WaitMove(targetPosition, _moveCardToCenter);
        }

        public IEnumerator WaitWin()
        {
            PlayWin();
            yield return WaitMove(_originalPosion, _moveCardFromCenter);
        }

        /// <summary>
        /// Follows the same curve-timed pattern as the match-pairs card: it lerps from the current
        /// position each frame and reaches the target exactly only if the curve value reaches 1.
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
