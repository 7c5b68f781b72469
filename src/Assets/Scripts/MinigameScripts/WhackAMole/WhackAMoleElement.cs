/*
 * One whack-a-mole hole, made of an animator for the cover, an animator for the object, and a
 * dummy that holds a cloned smile. Taps come from a Tappable on the same GameObject. Each tap is
 * reported as a success or a failure, depending on whether ShowObject has opened the input window.
 * WhackAMoleController assigns both callbacks and calls the other methods by index.
 */
using System;
using UnityEngine;
namespace Dramevio.PreSchool
{
    public class WhackAMoleElement : MonoBehaviour
    {
        #region Private fields

        [SerializeField] private Animator _objAnimator;
        [SerializeField] private Animator _coverAnimator;

        [SerializeField] private Transform _smileDummy;

        /// <summary>
        /// Fetched in OnEnable, so a Tappable must be on this GameObject.
        /// </summary>
        private Tappable _tappable;
        private bool _inputEnabled;
        #endregion

        #region Public fields
        public Action<Vector3, bool> OnSuccessfullClick;
        public Action<Vector3> OnFailClick;
        #endregion

        #region Protected methods

        protected void OnEnable()
        {
            _tappable = GetComponent<Tappable>();
            // The handler is subscribed here and removed in OnDisable, so re-enabling the element
            // does not add a second one.
            _tappable.OnSubmitAction += OnTap;
        }

        protected void OnDisable()
        {
            _tappable.OnSubmitAction -= OnTap;
        }

        private void OnTap(Tappable obj, Gesture gesture)
        {
            // Projects the touch into the world at the camera's distance from this element; the
            // controller spawns its particle at that point.
            var ray = gesture.GetTouchToWorldPoint((Camera.main.transform.position - obj.transform.position).magnitude);
            // Input is open from ShowObject until HideObject or TpaObject; a tap outside that
            // window counts as a failure.
            if (_inputEnabled)
            {
                if (OnSuccessfullClick != null) OnSuccessfullClick(ray, _isStar);
            }
            else
            {
                if (OnFailClick != null) OnFailClick(ray);
            }
            
        }
        #endregion

        #region Public methods
        
        public void ShowObject()
        {
            _inputEnabled = true;
            _objAnimator.SetTrigger("show");
        }

        public void HideObject()
        {
            _inputEnabled = false;
            _objAnimator.SetTrigger("hide");
        }

        public void TpaObject()
        {
            _inputEnabled = false;
            _objAnimator.SetTrigger("tap");
        }

        /// <summary>
        /// Clones the template, so the caller's object is never reparented. Any earlier clone is
        /// destroyed first, which keeps one smile per element. The clone is activated because the
        /// controller keeps its templates inactive.
        /// </summary>
        public void SetSmile(GameObject smile, bool isStar)
        {
            if (_activeSmile != null)
            {
                Destroy(_activeSmile);
            }

            _activeSmile = Instantiate(smile);
            _activeSmile.transform.parent = _smileDummy;
            _activeSmile.transform.localPosition = Vector3.zero;
            _activeSmile.transform.localScale = Vector3.one;
            _activeSmile.transform.localRotation = Quaternion.identity;
            _activeSmile.SetActive(true);
            _isStar = isStar;
        }

        public void DestroySmile()
        {
            if (_activeSmile != null)
            {
                Destroy(_activeSmile);
                _activeSmile = null;
            }
        }

        public void OpenCover()
        {
            _coverAnimator.SetTrigger("cover_open");
        }

        public void CloseCover()
        {
            _coverAnimator.SetTrigger("cover_close");
        }

        /// <summary>
        /// Play jumps straight to the "default" state without transitions, so both animators leave
        /// their current state at once.
        /// </summary>
        public void Restore()
        {
            DestroySmile();
            _objAnimator.Play("default");
            _coverAnimator.Play("default");
        }
        #endregion

        private GameObject _activeSmile;
        private bool _isStar;
    }
}
