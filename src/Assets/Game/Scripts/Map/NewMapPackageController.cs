/*
 * Sets up one package on the map from its model entry in the app's MapModel and drives its
 * animators. Init has to run first: it looks the package up by PackageID, fills in the owned or
 * not-owned labels and star totals, and hooks the tap handler. A tap asks the shared
 * NewSwipeCamera to focus on the package and unpack it. The camera-side code can then call the
 * open, close and offset methods, which only fire triggers on the two animators, and can drag the
 * swipe animation through UpdateAnimationPosition.
 */
using UnityEngine;
using Dramevio.PreSchool.Model;
using System.Linq;
using Dramevio.Common.Localization;

namespace Dramevio.PreSchool.Map
{
    public class NewMapPackageController : MonoBehaviour
    {
        [SerializeField]
        public string PackageID = string.Empty;

        [SerializeField]
        private Tappable _tappable;
        [SerializeField]
        private Animator _packageOpenCloseAnimator;
        [SerializeField]
        private Animator _packageOffsetOnUnpackAnimator;
        [SerializeField]
        private TextMesh _daysLeftText;
        [SerializeField]
        private TextMesh _starsReceivedText;
        [SerializeField]
        private GameObject _starsReceivedStar;

        /// <summary>
        /// Backing field for IsPurchaseHighlightShown, whose setter keeps it in step with the
        /// animator's "bought" bool.
        /// </summary>
        private bool _isPurchaseHighlightShown;

        public void Init()
        {
            var packageModel = UnitySingleton<App>.Instance.MapModel.GetPackage(PackageID);
            // When the package is missing, nothing is set up and no tap handler is attached, so
            // this package never reacts to taps.
            if (packageModel == null)
            {
                Debug.LogError("package not found " + PackageID);
                return;
            }
            _packageOpenCloseAnimator.SetBool("centered", true);
            _packageOpenCloseAnimator.SetBool("show_flag", true);
            // The purchase highlight follows ownership: an owned package starts with "bought" set
            // on the animator.
            IsPurchaseHighlightShown = App.Instance.MapModel.GetPackage(PackageID).Owned;

            // A package that is not owned shows only a centred localized label at size 40, and
            // both parts of the star counter are hidden.
            if (!packageModel.Owned)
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
                // DaysLeft of -1 shows the owned label instead of a count; for example, DaysLeft 5
                // shows "5 " followed by the localized word for days.
                if (App.Instance.MapModel.GetPackage(PackageID).DaysLeft == -1)
                    _daysLeftText.text = LocalizationManager.GetString("talkingPetsUI", "map_package_owned");
                else
                    _daysLeftText.text = App.Instance.MapModel.GetPackage(PackageID).DaysLeft + " " + LocalizationManager.GetString("talkingPetsUI", "days");
                _daysLeftText.fontSize = 32;
                _daysLeftText.alignment = TextAlignment.Left;
                _daysLeftText.anchor = TextAnchor.LowerCenter;

                _starsReceivedStar.GetComponent<SpriteRenderer>().enabled = true;
                _starsReceivedText.GetComponent<MeshRenderer>().enabled = true;
                // Total stars over total lessons across all topics; for example, topics with 3 and
                // 2 stars and 4 and 6 lessons give "5/10".
                _starsReceivedText.text = packageModel.TopicsList.Sum(topic => topic.Stars) + "/" + packageModel.TopicsList.Sum(topic => topic.Lessons.Count);
            }

            _tappable.OnSubmitAction += OnSubmitAction;
        }

        public bool IsPurchaseHighlightShown
        {
            get { return _isPurchaseHighlightShown; }
            set
            {
                _isPurchaseHighlightShown = value;
                _packageOpenCloseAnimator.SetBool("bought", value);
            }
        }

        private void OnSubmitAction(Tappable obj, Gesture gesture)
        {
            // Taps are dropped while the camera has locked input.
            if (NewSwipeCamera.Instance.InputLocked)
                return;

            NewSwipeCamera.Instance.FocusOnPackageByClick(PackageID);
            StartCoroutine(NewSwipeCamera.Instance.UnpackPackage(PackageID, false, false, false));
        }

        public void OpenPackage(bool force)
        {
            // A forced open uses its own trigger and plays no sound; a normal open plays the
            // package-open effect.
            if (force)
                _packageOpenCloseAnimator.SetTrigger("force_open");
            else
            {
                _packageOpenCloseAnimator.SetTrigger("open");

                App.Instance.SoundPlayer.PlaySound("sfx/map_open_package");
            }
        }

        public void ClosePackage()
        {
            _packageOpenCloseAnimator.SetTrigger("close");
        }

        /// <summary>
        /// Offsets run on a separate animator from open and close, so a package can shift and open
        /// at the same time; MoveBackFromOffset undoes either side.
        /// </summary>
        public void DoOffsetLeft(bool force)
        {
            if (force)
                _packageOffsetOnUnpackAnimator.SetTrigger("force_left");
            else
                _packageOffsetOnUnpackAnimator.SetTrigger("left");
        }

        public void DoOffsetRight(bool force)
        {
            if (force)
                _packageOffsetOnUnpackAnimator.SetTrigger("force_right");
            else
                _packageOffsetOnUnpackAnimator.SetTrigger("right");
        }

        public void MoveBackFromOffset()
        {
            _packageOffsetOnUnpackAnimator.SetTrigger("back");
        }

        public void UpdateAnimationPosition(float scale, AnimationClip swipeAnimClip)
        {
            // The clip is sampled at time (scale + 1) / 2, so a scale of -1, 0 and 1 gives times
            // of 0, 0.5 and 1.
            swipeAnimClip.SampleAnimation(_tappable.gameObject, (scale + 1) / 2);
        }
    }
}
