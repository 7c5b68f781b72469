/*
 * Shows a notice window whose bind button opens the phone entry window in binding mode, with a
 * send-code button label. After verification succeeds, the phone window is hidden and the license
 * code window is opened. That window is initialised with the PurchasedPackageID stored on this
 * window.
 */
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI {
    public class PhoneBindWindow : AnimatedWindow {
        public string PurchasedPackageID { get; set; }

        [SerializeField] private Text _windowTitle;
        [SerializeField] private Button _bindButton;

        protected override void Start() {
            base.Start();

            _windowTitle.text = LocalizationManager.GetString("talkingPetsUI", "register_verification_wnd_precaution_title");
            _bindButton.onClick.AddListener(StartBindPhone);
        }

        private void StartBindPhone() {
            var window = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                UnitySingleton<App>.Instance.WindowManager.WindowEnterPhone, true) as EnterPhoneWindow;

            window.IsBinding = true;
            window.ContinueButtonLocalization.SetLocalizationId("talkingPetsUI", "register_verification_wnd_send_code");

            // The callback reads PurchasedPackageID when verification completes, not when the bind
            // button is pressed.
            window.OnVerificationSuccess = () => {
                UnitySingleton<App>.Instance.WindowManager.HideWindow();

                var window2 = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                    UnitySingleton<App>.Instance.WindowManager.WindowEnterLicenseCode, true) as InputLicenseWidget;

                window2.Init(PurchasedPackageID);
            };

            // Runs after the phone window has been shown and its callback set, removing one entry
            // from the end of the window stack.
            UnitySingleton<App>.Instance.WindowManager.RemoveLastWindowsInStack(1);
        }
    }
}
