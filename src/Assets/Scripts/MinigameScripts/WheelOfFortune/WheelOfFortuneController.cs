/*
 * Spins a fortune wheel to a chosen or random sector and drives its animations and sounds.
 * RotateNow or RotateNowWithOptions records the start angle, picks a RotationOptions entry and
 * sets a target of whole turns plus a sector angle, then sets _rotate. Each frame, Update moves
 * the wheel along the RotationsCurve of those options, scales the animator speed, and raises or
 * lowers the pin as the angle crosses the pin ranges; it calls Stop when the curve's time is used
 * up. The Rotate coroutines wrap this so a caller can yield until the spin ends. Other methods put
 * objects into sector slots or onto the big picture pivot, and trigger animator states and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
    public class WheelOfFortuneController : MonoBehaviour
    {
        #region Nested types

        private class AngleRange
        {
            private readonly float _min;
            private readonly float _max;

            public AngleRange(float min, float max)
            {
                _min = min;
                _max = max;
            }

            /// <summary>
            /// Tests an open interval, so an angle exactly at either end does not count.
            /// </summary>
            public bool Contains(float angle)
            {
                return angle > _min && angle < _max;
            }
        }

        /// <summary>
        /// Each entry pairs the curve that eases the wheel angle with the curve that sets the
        /// animator speed during the spin, and adds the range of full turns.
        /// </summary>
        [Serializable]
        class RotationOptions
        {
            public AnimationCurve RotationsCurve;
            public AnimationCurve AnimationCurve;
            /// <summary>
            /// These go into the int overload of Random.Range, which excludes the upper bound and
            /// returns MinRotations when the two are equal, so the defaults give exactly 5 turns.
            /// </summary>
            public int MinRotations = 5;
            public int MaxRotations = 5;
        }

        #endregion

        #region Private fields

        [SerializeField] private Animator _baseAnimator;
        [SerializeField] private Animator _highlightAnimator;
        [SerializeField] private Transform _wheel;
        [SerializeField] private List<RotationOptions> _rotationOptions;

        /// <summary>
        /// Degrees allowed after each pin angle; if it is left at 0, a pin's range ends at the pin
        /// angle itself.
        /// </summary>
        [SerializeField] private float _pinRangeMax;
        [SerializeField] private float _pinRangeMin = 10f;

        [SerializeField] private List<Transform> _sectorDummy;
        [SerializeField] private List<GameObject> _placeholders;
        [SerializeField] private Tappable _button;
        [SerializeField] private GameObject _star;
        [SerializeField] private Camera _camera;
        [SerializeField] private Transform _bigPicturePivot;
        private AngleRange[] _pinRanges;

        /// <summary>
        /// Wheel angles in degrees around which the pin is raised.
        /// </summary>
        private readonly float[] _pins = { 32, 97, 163, 229, 294, 328 };
        /// <summary>
        /// Angle added to the whole turns so the wheel lands on each sector, indexed by sector id;
        /// for example, StarSector 5 maps to 310.
        /// </summary>
        private readonly float[] _sectors = { 260, 198, 130, 64.0f, 0, 310 };
        /// <summary>
        /// _startRotation, _targetRotation and _rotTime are shared by the RotateNow methods and
        /// Update, and each new spin overwrites them.
        /// </summary>
        private float _startRotation;
        private float _targetRotation;
        private float _rotTime;
        /// <summary>
        /// True from a RotateNow call until Stop; both Update and the Rotate coroutines depend on
        /// it.
        /// </summary>
        private bool _rotate;
        private RotationOptions _currentOptions;
        private bool _pinIsUp;
        #region Public consts
        public const int MaxObjectSectors = 5;
        public const int StarSector = 5;
        #endregion
        #endregion
        #region Properties
        public Tappable Button { get { return _button; } }
        public Camera Camera { get { return _camera; } }
        public Transform BigPictureCenter { get { return _bigPicturePivot; } }
        public int OptionsCount { get { return _rotationOptions.Count; } }
        public GameObject Star { get { return _star; } }
        #endregion
        private void Awake()
        {
            _pinRanges = new AngleRange[_pins.Length];
            for (int i = 0; i < _pins.Length; i++)
            {
                // With _pinRangeMin at 10 and _pinRangeMax at 0, the pin at 32 gives the open
                // interval from 22 to 32.
                _pinRanges[i] = new AngleRange(_pins[i] - _pinRangeMin, _pins[i] + _pinRangeMax);
            }
        }

        #region Public methods

        public void Show()
        {
            gameObject.SetActive(true);
            _baseAnimator.SetTrigger("show");
            App.Instance.SoundPlayer.PlaySound("sfx/wheel_of_fortune_appears", false);
        }

        public void Hide()
        {
            _baseAnimator.SetTrigger("hide");
        }

        /// <summary>
        /// Parents the object's GameObject under the slot's dummy with an identity local transform
        /// and activates it. It then stores the slot in SectorId, so Rotate(elem) can spin to it. A
        /// slot at or past the dummy count only logs an error.
        /// </summary>
        public void AddElementToSlot(InteractiveObject elem, int slot)
        {
            if (slot >= _sectorDummy.Count)
            {
                Debug.LogErrorFormat("There is no sector with id {0}", slot);
                return;
            }

            var sector = _sectorDummy[slot];
            var elemTransform = elem.GameObject.transform;
            elemTransform.parent = sector;
            elemTransform.localPosition = Vector3.zero;
            elemTransform.localRotation = Quaternion.identity;
            elemTransform.localScale = Vector3.one;
            elem.GameObject.SetActive(true);
            elem.SectorId = slot;
        }

        /// <summary>
        /// Unlike AddElementToSlot, this takes the scale from the caller.
        /// </summary>
        public void SetBigPicture(GameObject elem, Vector3 scale)
        {
            elem.transform.parent = _bigPicturePivot;
            elem.transform.localPosition = Vector3.zero;
            elem.transform.localRotation = Quaternion.identity;
            elem.transform.localScale = scale;
            elem.gameObject.SetActive(true);
        }

        #endregion

        # region Coroutines

        public IEnumerator Rotate(InteractiveObject elem)
        {
            yield return Rotate(elem.SectorId);
        }

        /// <summary>
        /// Starts the spin, then yields once per frame until Stop clears _rotate; Update does the
        /// actual motion.
        /// </summary>
        public IEnumerator Rotate(int sectorId)
        {
            RotateNow(sectorId);

            while (_rotate)
            {
                yield return true;
            }
        }

        #endregion

        #region Public methods (rotate)
        /// <summary>
        /// sector indexes _sectors, so it runs from 0 to 5. Example: a start of 20 degrees, options
        /// with 5 turns and sector 2 give a target of 5*360+130 = 1930 degrees.
        /// </summary>
        public void RotateNow(int sector)
        {
            _baseAnimator.SetTrigger("press");

            _startRotation = _wheel.eulerAngles.z;

            // The int Random.Range excludes the count, so every entry can be picked; an empty list
            // makes the index throw.
            _currentOptions = _rotationOptions[Random.Range(0, _rotationOptions.Count)];

            _targetRotation = Random.Range(_currentOptions.MinRotations, _currentOptions.MaxRotations) * 360;

            _targetRotation += _sectors[sector];

            PlayRotationAudio();

            _rotTime = 0;
            _rotate = true;

        }

        /// <summary>
        /// Works like RotateNow, but uses a fixed options entry and a random sector from all six
        /// _sectors angles.
        /// </summary>
        public void RotateNowWithOptions(int optionsId)
        {
            _baseAnimator.SetTrigger("press");

            _startRotation = _wheel.eulerAngles.z;

            _currentOptions = _rotationOptions[optionsId];

            _targetRotation = Random.Range(_currentOptions.MinRotations, _currentOptions.MaxRotations) * 360;

            _targetRotation += _sectors[Random.Range(0, _sectors.Length)];

            PlayRotationAudio();

            _rotTime = 0;
            _rotate = true;
        }
        /// <summary>
        /// The length of the speed curve, taken from its last key, decides the clip: more than 3.1
        /// seconds plays the long spin sound. The curve needs at least one key.
        /// </summary>
        private void PlayRotationAudio()
        {
            AnimationCurve curve = _currentOptions.AnimationCurve;
            float duration = curve[curve.length - 1].time;

            App.Instance.SoundPlayer.PlaySound(
                duration > 3.1f ? "sfx/wheel_of_fortune_spin_long" : "sfx/wheel_of_fortune_spin_short", false);
            
        }

        /// <summary>
        /// Resets the speed that UpdateAnimationSpeed may have scaled, so the animator states that
        /// follow play at normal rate.
        /// </summary>
        public void Stop()
        {
            _baseAnimator.speed = 1;
            _baseAnimator.SetTrigger("stop_after_spin");
            _rotate = false;
        }

        public void Unpress()
        {
            _baseAnimator.SetTrigger("unpress");
            App.Instance.SoundPlayer.PlaySound("sfx/wheel_of_fortune_back_to_idle", false);
        }
        #endregion

        #region Pins and wheel rotation

        public void Update()
        {
            // Also keeps Update idle before the first spin, while _currentOptions is still unset.
            if (!_rotate) return;

            AnimationCurve curve = _currentOptions.RotationsCurve;

            // The time of the curve's last key is the length of the spin.
            float duration = curve[curve.length - 1].time;
            if (_rotTime < duration)
            {
                var value = curve.Evaluate(_rotTime);
                // Lerp gives the target at 0 and the start at 1, so the curve has to fall from 1
                // to 0. With a start of 20 and a target of 1930, a value of 0.5 gives 975. Lerp
                // clamps the value to the range 0 to 1.
                var angle = Mathf.Lerp(_targetRotation, _startRotation, value);
                // Only z changes; x and y are written back with their current values.
                _wheel.eulerAngles = new Vector3(_wheel.eulerAngles.x, _wheel.eulerAngles.y, angle);
                _rotTime += Time.deltaTime;
                UpdateAnimationSpeed();
                CheckPins();
            }
            else
            {
                // Snapping to the exact target closes any gap left by the last curve sample.
                _wheel.eulerAngles = new Vector3(_wheel.eulerAngles.x, _wheel.eulerAngles.y, _targetRotation);
                Stop();
            }
        }

        private void UpdateAnimationSpeed()
        {
            // The speed curve applies only while layer 0 is in the "spin" state; in any other
            // state the animator runs at speed 1.
            if (_baseAnimator.GetCurrentAnimatorStateInfo(0).IsName("spin") 
                && _rotate)
            {
                var curve = _currentOptions.AnimationCurve;
                var coef = curve.Evaluate(_rotTime);
                _baseAnimator.speed = coef;
            }
            else
            {
                _baseAnimator.speed = 1;
            }
                
        }


        private void CheckPins()
        {
            // eulerAngles.z reads back within 0 to 360, so the large wound-up target angles still
            // compare correctly against the pin ranges.
            var flag = _pinRanges.Any(range => range.Contains(_wheel.eulerAngles.z));

            if (flag)
            {
                PinUp();
            }
            else
            {
                PinDown();
            }
        }

        public void PinUp()
        {
            // The guard keeps the trigger from firing every frame while the angle stays inside a
            // range; PinDown guards the same way outside one.
            if (_pinIsUp)
                return;
            
            _baseAnimator.SetTrigger("arrow_on");
            _pinIsUp = true;
        }

        public void PinDown()
        {
            if (!_pinIsUp)
                return;
            
            _baseAnimator.SetTrigger("arrow_off");
            _pinIsUp = false;
        }

        /// <summary>
        /// Maps any angle into the range 0 to 360: -370 becomes -10 by the remainder and then 350,
        /// and 725 becomes 5.
        /// </summary>
        private float ClampAngle(float angle)
        {
            var res = angle;
            if (Mathf.Abs(angle) >= 360)
            {
                res = angle % 360;
            }
            if (res < 0)
            {
                res = 360 + res;
            }
            return res;
        }


        #endregion

        #region Animator control

        public void SetStarAnimationFlag(bool flag)
        {
            _baseAnimator.SetBool("star", flag);
        }

        public void SetNavigationHighlight(bool state)
        {
            _highlightAnimator.SetTrigger(state ? "on" : "off");
        }

        /// <summary>
        /// Looks up the helper among the children on every call and waits until its star flag
        /// clears.
        /// </summary>
        public IEnumerator WaitStarAnimation()
        {
            var helper = GetComponentInChildren<WheelOfFortuneAnimatiorHelper>();
            yield return helper.WaitStarAnimation();
        }

        #endregion

        /// <summary>
        /// sector indexes _placeholders, and a value out of range throws.
        /// </summary>
        public void ShowPlaceholder(int sector)
        {
            var go = _placeholders[sector];
            go.SetActive(true);
        }

        public void PlayTapSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/wheel_of_fortune_spin_btn_tapped", false);
        }

        public void PlayObjectAppear()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/wheel_of_fortune_object_appear", false);
        }

        public void PlayStarAppear()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/wheel_of_fortune_star_ding", false);
        }
    }
}
