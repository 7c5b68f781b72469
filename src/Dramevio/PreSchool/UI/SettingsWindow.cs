/*
 * Configures the settings window once on Awake: it wires the region and privacy-policy buttons,
 * prints the version and SPID line, and sizes the panel and control spacing by platform. While the
 * window is enabled, it keeps the language toggle and the region label in step with language
 * changes. It subscribes in OnEnable and unsubscribes in OnDisable, so these handlers exist only
 * while the window is active.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;

namespace Dramevio.PreSchool.UI {
    public class SettingsWindow : AnimatedWindow {

        [SerializeField]
		private Text _version;

        [SerializeField]
        private RectTransform _rootPanel;

        [SerializeField]
        private VerticalLayoutGroup _verticalLayoutGroup;

        [SerializeField]
        private GameObject _fullscreenToggle;

        /// <summary>
        /// Not serialized. It is looked up in the children on every OnEnable and decides whether
        /// the subscribe and unsubscribe calls happen.
        /// </summary>
        private LanguageToggleController _languageToggle;

        [SerializeField]
        private Text _region;

        [SerializeField]
        private Button _regionSelectButton;

        [SerializeField]
        private Button _privacyPolicy;

        /// <summary>
        /// Panel height and layout values for the Windows player; the MOBILE_ set below applies on
        /// every other platform.
        /// </summary>
        private const float PC_WINDOW_SIZE = 1070f;
        private const float PC_CONTROLS_SPACING = 19f;
        private const int PC_CONTROLS_TOP_PADDING = 0;

        private const float MOBILE_WINDOW_SIZE = 980f;
        private const float MOBILE_CONTROLS_SPACING = 30f;
        private const int MOBILE_CONTROLS_TOP_PADDING = 10;

        public SettingsWindow() {
        }

        public void Awake() {
            _regionSelectButton.onClick.AddListener(RegionSelectorWindow.OnRegionSelectButtonClick);
            _privacyPolicy.onClick.AddListener(OpenPrivacyPolicy);

            // For example, APP_VERSION 1.2 and SPID 7 give "v.1.2, s.7".
            this._version.text = "v." + AppSettings.Instance.APP_VERSION + ", s." + AppSettings.Instance.SPID;

            // Compares the resolver's string with the enum name, so only the Windows player gets
            // the PC layout; only the panel height changes and its width is kept.
            if (RuntimePlatformResolver.RuntimePlatform() == RuntimePlatform.WindowsPlayer.ToString()) {
                _fullscreenToggle.SetActive(true);
                this._rootPanel.sizeDelta = new Vector2(_rootPanel.sizeDelta.x, PC_WINDOW_SIZE);
                _verticalLayoutGroup.spacing = PC_CONTROLS_SPACING;
                _verticalLayoutGroup.padding.top = PC_CONTROLS_TOP_PADDING;
            } else {
                _fullscreenToggle.SetActive(false);
                this._rootPanel.sizeDelta = new Vector2(_rootPanel.sizeDelta.x, MOBILE_WINDOW_SIZE);
                _verticalLayoutGroup.spacing = MOBILE_CONTROLS_SPACING;
                _verticalLayoutGroup.padding.top = MOBILE_CONTROLS_TOP_PADDING;
            }

            UpdateregionText();
        }

        public void OnEnable() {
            _languageToggle = GetComponentInChildren<LanguageToggleController>();
            if (_languageToggle) {
                // The toggle's own OnEnable is reused as the language-change handler; if no toggle
                // is found, neither handler is added, including the region refresh.
                AppSettings.Instance.UserSettings.OnLanguageChanged += _languageToggle.OnEnable;
                AppSettings.Instance.UserSettings.OnLanguageChanged += UpdateregionText;
            }
        }

        public void OnDisable() {
            // Skips unsubscribing when App no longer exists, and repeats OnEnable's toggle check
            // so it removes the same pair of handlers.
            if (App.Exists && _languageToggle) {
                AppSettings.Instance.UserSettings.OnLanguageChanged -= _languageToggle.OnEnable;
                AppSettings.Instance.UserSettings.OnLanguageChanged -= UpdateregionText;
            }
        }

        public void OpenPrivacyPolicy() {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap", false, null);
            App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.PrivacyPolicyWindow, true);
        }

        private void UpdateregionText() {
            _region.text = RegionSelectorWindow.RegionText();
        }
    }
}
