/*
 * Controls one package object on the map, keyed by PackageID. Init reads the map model to lay out
 * the days-left and stars labels and hooks the tap handler. The selected, flag and highlight state
 * lives in properties that mirror each value into an animator bool. Camera code calls the open,
 * close and offset methods to animate the package as it is focused and unpacked. A first tap
 * focuses the package, and a tap while selected unpacks it.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Model;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
    public class MapPackageController : MonoBehaviour
    {
        [SerializeField] public string PackageID = string.Empty;

        [SerializeField] private Tappable _tappable;
        [SerializeField] private Animator _packageOpenCloseAnimator;
        [SerializeField] private Animator _packageOffsetOnUnpackAnimator;
        [SerializeField] private TextMesh _daysLeftText;
        [SerializeField] private TextMesh _starsReceivedText;
        [SerializeField] private GameObject _starsReceivedStar;

        private bool _isSelected;
        private bool _isFlagShown;
        private bool _isPurchaseHighlightShown;

        /// <summary>
        /// Resets all three animator states to false before setting the labels. If the package is
        /// missing from the model, it logs an error and returns, and the tap handler is never
        /// attached.
        /// </summary>
        public void Init()
        {
            MapPackageModel packageModel = UnitySingleton<App>.Instance.MapModel.GetPackage(PackageID);
            if (packageModel == null)
            {
                Debug.LogError("package not found " + PackageID);
                return;
            }

            IsSelected = false;
            IsFlagShown = false;
            IsPurchaseHighlightShown = false;

            // A package not owned shows only a centred "not owned" label at size 40, and the star
            // icon and count are hidden.
            if(!packageModel.Owned)
            {
                _daysLeftText.GetComponent<MeshRenderer>().enabled = true;
                _daysLeftText.text = LocalizationManager.GetString("talkingPetsUI", "map_package_not_owned");
                _daysLeftText.fontSize = 40;
                _daysLeftText.alignment = TextAlignment.Center;
                _daysLeftText.anchor = TextAnchor.MiddleCenter;

                _starsReceivedStar.GetComponent<SpriteRenderer>().enabled = false;
                _starsReceivedText.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                _daysLeftText.GetComponent<MeshRenderer>().enabled = true;
                // A DaysLeft of -1 shows the owned label. Any other value shows the number plus
                // the localized "days" word, for example 5 gives "5 days".
                if(packageModel.DaysLeft == -1)
                {
                    _daysLeftText.text = LocalizationManager.GetString("talkingPetsUI", "map_package_owned");
                }
                else
                {
                    _daysLeftText.text = packageModel.DaysLeft + " " + LocalizationManager.GetString("talkingPetsUI", "days");
                }
                _daysLeftText.fontSize = 32;
                _daysLeftText.alignment = TextAlignment.Left;
                _daysLeftText.anchor = TextAnchor.LowerCenter;

                _starsReceivedStar.GetComponent<SpriteRenderer>().enabled = true;
                _starsReceivedText.GetComponent<MeshRenderer>().enabled = true;
                // The star count is the sum over the package's topics; topics with 2, 3 and 0
                // stars show "5".
                _starsReceivedText.text = packageModel.TopicsList.Sum(topic => topic.Stars).ToString();
            }

            _tappable.OnSubmitAction += OnSubmitAction;
        }

        /// <summary>
        /// Each setter stores the value and pushes it to the matching animator bool, so the field
        /// and the animation stay in step.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                _packageOpenCloseAnimator.SetBool("centered", value);
            }
        }

        public bool IsFlagShown
        {
            get
            {
                return _isFlagShown;
            }
            set
            {
                _isFlagShown = value;
                _packageOpenCloseAnimator.SetBool("show_flag", value);
            }
        }

        public bool IsPurchaseHighlightShown
        {
            get
            {
                return _isPurchaseHighlightShown;
            }
            set
            {
                _isPurchaseHighlightShown = value;
                _packageOpenCloseAnimator.SetBool("bought", value);
            }
        }

        /// <summary>
        /// Taps are ignored while the swipe camera has input locked. A tap on a package not yet
        /// selected asks the camera to focus it, and a tap on the selected package starts the
        /// unpack coroutine on the camera.
        /// </summary>
        private void OnSubmitAction(Tappable obj, Gesture gesture)
        {
            if(SwipeCamera.Instance.InputLocked) return;

            if (!IsSelected)
            {
                SwipeCamera.Instance.FocusOnPackageByClick(PackageID);
            }
            else
            {
                StartCoroutine(SwipeCamera.Instance.UnpackPackage(PackageID, false, false, false));
            }
        }

        /// <summary>
        /// Reports the open to analytics and fires "open" or "force_open". A forced open also
        /// clears the flag and purchase highlight. A normal open plays the opening sound instead.
        /// </summary>
        public void OpenPackage(bool force)
        {
            AnalyticsService.OpenTopicSelectorEvent(PackageID, force);
            _packageOpenCloseAnimator.SetTrigger(!force ? "open" : "force_open");
            if (force)
            {
                IsFlagShown = false;
                IsPurchaseHighlightShown = false;
            }
            else
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_open_package");
            }
        }

        /// <summary>
        /// Closing shows the flag again, and turns on the purchase highlight only when the model
        /// says the package is owned.
        /// </summary>
        public void ClosePackage()
        {
            AnalyticsService.CloseTopicSelectorEvent(PackageID);
            _packageOpenCloseAnimator.SetTrigger("close");
            IsFlagShown = true;
            IsPurchaseHighlightShown = UnitySingleton<App>.Instance.MapModel.GetPackage(PackageID).Owned;
        }

        /// <summary>
        /// Both offset methods pick the "force_" variant of the trigger when force is set.
        /// </summary>
        public void DoOffsetLeft(bool force)
        {
            _packageOffsetOnUnpackAnimator.SetTrigger(!force ? "left" : "force_left");
        }

        public void DoOffsetRight(bool force)
        {
            _packageOffsetOnUnpackAnimator.SetTrigger(!force ? "right" : "force_right");
        }

        public void MoveBackFromOffset()
        {
            _packageOffsetOnUnpackAnimator.SetTrigger("back");
        }

        /// <summary>
        /// Maps a scale from -1 to 1 onto the clip sample time (scale + 1) / 2. So -1 samples at 0,
        /// 0 at 0.5 and 1 at 1, applied to the tappable's object.
        /// </summary>
        public void UpdateAnimationPosition(float scale, AnimationClip swipeAnimClip)
        {
            swipeAnimClip.SampleAnimation(_tappable.gameObject, (scale + 1) / 2);
        }
    }
}
