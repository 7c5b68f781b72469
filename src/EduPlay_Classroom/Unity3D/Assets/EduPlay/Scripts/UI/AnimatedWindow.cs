/*
 * Shows and hides a window by firing "show" and "hide" Animator triggers while blocking app input
 * and playing a sound. Animation clips are expected to call OnShowFinishHandler or
 * OnHideFinishHandler at their end. Those handlers unblock input, clear _animationPlaying and run
 * the OnShow or OnHide actions. Hide also stores a one-shot callback that runs after the window is
 * deactivated and before OnHide. If no finish handler is reached, input stays blocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class AnimatedWindow : MonoBehaviour
    {
        public Action OnShow = () => { };
        public Action OnHide = () => { };

        [SerializeField]
        private bool _hardwareBackable = true;

        public bool HardwareBackable {
            // Hardware back is refused while a show or hide animation is running, even if the flag
            // is set.
            get { return _hardwareBackable && !_animationPlaying; }
            set { _hardwareBackable = value; }
        }

        [SerializeField]
        protected Animator _animator;
        [SerializeField]
        private Button _closeButton;

        protected bool _animationPlaying;
        private bool _wasInitialized;
        private Vector3 _initialPosition;

        /// <summary>
        /// Replaced on every Hide call and may become null, which is why OnHideFinishHandler checks
        /// it before calling.
        /// </summary>
        private Action _showNextWindowOnHide = () => { };

        protected virtual void Start()
        {
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(() =>
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                    App.Instance.WindowManager.HideWindow(null, true);
                });
            }
        }

        public virtual void Show()
        {
            // The first Show records the window's local position, and every later Show puts the
            // window back there before animating.
            if (!_wasInitialized)
            {
                _initialPosition = this.transform.localPosition;
                _wasInitialized = true;
            }
            transform.localPosition = _initialPosition;
            App.Instance.InputBlocker.IsBlocked = true;
            gameObject.SetActive(true);
            _animationPlaying = true;
            App.Instance.SoundPlayer.PlaySound("sfx/window_appear");
            _animator.SetTrigger("show");
            if (!_animator.isInitialized) OnShowFinishHandler(); // no controller, so no clip calls the handler
        }

        public virtual void Hide(Action showNextWindowOnHide = null)
        {
            App.Instance.InputBlocker.IsBlocked = true;
            _showNextWindowOnHide = showNextWindowOnHide;
            _animationPlaying = true;
            App.Instance.SoundPlayer.PlaySound("sfx/window_close");
            _animator.SetTrigger("hide");
            if (!_animator.isInitialized) OnHideFinishHandler(); // no controller, so no clip calls the handler
        }

        //---Callbacks

        public virtual void OnShowFinishHandler()
        {
            App.Instance.InputBlocker.IsBlocked = false;
            _animationPlaying = false;
            OnShow();
        }

        public virtual void OnHideFinishHandler()
        {
            App.Instance.InputBlocker.IsBlocked = false;
            _animationPlaying = false;
            gameObject.SetActive(false);
            // Runs after SetActive(false), so a following window opens only once this one is
            // inactive, and before this window's own OnHide.
            if (_showNextWindowOnHide != null) _showNextWindowOnHide();
            OnHide();
        }
    }
}
