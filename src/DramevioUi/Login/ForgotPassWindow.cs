/*
 * Requests password recovery for an email or phone entry. The submit handler trims the input and
 * shows an error dialog when it is empty. Otherwise it runs a RetrievePasswordReceiver through
 * AppDataProvider.Load on a coroutine. The completion callback ignores the loaded value; it resets
 * the field's sprite and text and hides the loading spinner.
 */
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI {
    public class ForgotPassWindow : AnimatedWindow {

        [SerializeField] private InputField _emailInputField;

        [SerializeField] private Sprite _normalBackground;
        [SerializeField] private Sprite _errorBackground;

        /// <summary>
        /// Write-only. EnterUsernameWindow uses it to prefill the field with the text typed there.
        /// </summary>
        public string SupposedInput {
            set => _emailInputField.text = value;
        }

        public void OnSubmitBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            var email = _emailInputField.text.Trim();

            if (ValidateFields(email)) {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

                // An 11-character value without "@" that parses as a long gets "86" prepended, so
                // "13800000000" becomes "8613800000000". Other input, including emails, is sent
                // unchanged.
                if (!email.Contains("@") && email.Length == 11) {
                    if (long.TryParse(email, out var value)) {
                        email = "86" + email;
                    }
                }

                var receivers = new List<IReceiver>() { new RetrievePasswordReceiver(email) };

                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(
                    AppDataProvider.Load(receivers, DataLoadingType.Server, (loaded) => {
                        _emailInputField.GetComponent<Image>().sprite = _normalBackground;
                        _emailInputField.text = string.Empty;

                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    })
                );
            }
        }

        private bool ValidateFields(string email) {
            // The input is trimmed before this check, so spaces alone count as empty.
            if (string.IsNullOrEmpty(email)) {
                ShowEmptyStringError();
                return false;
            }

            return true;
        }

        private void ShowEmptyStringError() {
            _emailInputField.GetComponent<Image>().sprite = _errorBackground;

            Dialog.ShowMessageDialog(
                LocalizationManager.GetString("talkingPetsUI", "message"),
                LocalizationManager.GetString("talkingPetsUI", "forgot_password_wnd_input_hint"),
                Dialog.WindowStyle.Red,
                Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow();
                });
        }
    }
}
