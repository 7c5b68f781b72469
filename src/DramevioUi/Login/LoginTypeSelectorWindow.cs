/*
 * Lets the user choose a sign-in method and shows the active region. Awake sizes the panel for
 * whether the WeChat option is available and wires the button listeners once. OnEnable refreshes
 * the region label, shows or hides the WeChat button, and shows exactly one of the mobile and
 * email buttons, depending on AppConfig. The username, mobile and email buttons hide this window
 * and open the matching entry window, while the region button resets the app through
 * RegionSelectorWindow.
 */
using Dramevio.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI {
    public class LoginTypeSelectorWindow : AnimatedWindow {

        [SerializeField] private GameObject _panel;

        [SerializeField] private Button _wechatButton;
        [SerializeField] private Button _mobileButton;
        [SerializeField] private Button _emailButton;
        [SerializeField] private Button _usernameButton;
        [SerializeField] private Text _region;
        [SerializeField] private Button _regionSelectButton;

        public void Awake() {
            // Only the height changes: 1020 when WeChatEnabled returns true, 790 otherwise,
            // keeping the current width. This is computed once in Awake, not on each enable.
            _panel.transform.rectTransform().sizeDelta =
                new Vector2(_panel.transform.rectTransform().sizeDelta.x, (WeChatEnabled() ? 1020 : 790));

            _wechatButton.onClick.AddListener(OnWeChatBtnClick);
            _usernameButton.onClick.AddListener(OnUsernameBtnClick);
            _emailButton.onClick.AddListener(OnEmailBtnClick);
            _mobileButton.onClick.AddListener(OnMobileBtnClick);
            _regionSelectButton.onClick.AddListener(RegionSelectorWindow.OnRegionSelectButtonClick);
        }

        public void OnEnable() {
            _region.text = RegionSelectorWindow.RegionText();

            // Init runs on every enable and is paired with DeInit in OnDisable under the same
            // WeChatEnabled check.
            if (WeChatEnabled()) {
                WeChatLoginController.Init();

                _wechatButton.gameObject.SetActive(true);
            }
            else {
                _wechatButton.gameObject.SetActive(false);
            }

            // Email and mobile are mutually exclusive here. When email sign-in is allowed the
            // mobile button is hidden; otherwise the mobile button is shown.
            if (AppConfig.Instance.AllowedAuthMethods.Email) {
                _mobileButton.gameObject.SetActive(false);
                _emailButton.gameObject.SetActive(true);
            }
            else {
                _mobileButton.gameObject.SetActive(true);
                _emailButton.gameObject.SetActive(false);
            }
        }

        public void OnDisable() {
            if (WeChatEnabled()) {
                WeChatLoginController.DeInit();
            }
        }

        private void OnWeChatBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            UnitySingleton<App>.Instance.WeChatController.Authenticate();
        }

        private void OnUsernameBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            // The next window is opened from the callback passed to HideWindow rather than
            // directly after the call.
            UnitySingleton<App>.Instance.WindowManager.HideWindow(() => {
                UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowEnterLogin, true);
            });
        }

        private void OnMobileBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            UnitySingleton<App>.Instance.WindowManager.HideWindow(() => {
                var window = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                    UnitySingleton<App>.Instance.WindowManager.WindowEnterPhone, true) as EnterPhoneWindow;

                // Marks the phone window as a sign-in flow; PhoneBindWindow sets the same flag to
                // true for binding.
                window.IsBinding = false;
            });
        }

        private void OnEmailBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            UnitySingleton<App>.Instance.WindowManager.HideWindow(() => {
                UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowEnterEmail, true);
            });
        }

        /// <summary>
        /// Requires both the config permission and an installed client.
        /// </summary>
        private bool WeChatEnabled() {
            return AppConfig.Instance.AllowedAuthMethods.WeChat &&
                   UnitySingleton<App>.Instance.WeChatController.IsWeChatInstalled();
        }
    }
}
