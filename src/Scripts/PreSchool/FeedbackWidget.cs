/*
 * Feedback form window. Show clears the field. Submit checks the trimmed text, sends it to the
 * server behind a loading spinner, and reports the result in dialogs. Empty input only shows an
 * error message. A failed send offers Retry, which runs the same request again with the same
 * handlers. A successful send shows a message whose OK button closes the windows.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI {
    public class FeedbackWidget : AnimatedWindow {
        [SerializeField] private Text _textField;

        public override void Show() {
            _textField.text = string.Empty;
            base.Show();
        }

        public void OnSubmitBtnClick() {
            string message = _textField.text ?? string.Empty;
            // Only spaces, tabs, newlines and carriage returns are trimmed, so input made only of
            // these counts as empty.
            message = message.Trim(' ', '\t', '\n', '\r');
            if (string.IsNullOrEmpty(message)) {
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "message"), LocalizationManager.GetString("talkingPetsUI", "feedback_wnd_fail_empty_message"), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => { UnitySingleton<App>.Instance.WindowManager.HideWindow(); });
                return;
            }

            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

            // The payload carries the app version and the product name together with the text.
            FeedbackData data1 = new FeedbackData(_textField.text, AppSettings.Instance.APP_VERSION.ToString(), new ContextInfo(Application.productName));
            var freq = new FeedbackRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, Core.AppSettings.Instance.AuthSettings.UserID, Core.AppSettings.Instance.SPID, Core.AppSettings.Instance.API_VERSION, new FeedbackData[] { data1 });

            // On failure the spinner is hidden. Retry shows the spinner again and calls Execute on
            // the same request object, so its success and failure handlers run again for the new
            // attempt; Exit only hides the dialog.
            freq.OnResponseFailure += delegate (IAppDataRequest sender, object response) {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                Dialog.ShowTwoButtonDialog(LocalizationManager.GetString("talkingPetsUI", "network_error"), LocalizationManager.GetString("talkingPetsUI", "check_connection_message"), Dialog.WindowStyle.Red, Dialog.WindowIcon.SquareCloud, Dialog.ButtonType.Retry, Dialog.ButtonType.Exit,
                    () => {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow();
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
                        freq.Execute();
                    },
                    () => {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow();
                    }
                    );
            };

            freq.OnResponseSuccess += delegate (IAppDataRequest sender, object response) {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "message"), LocalizationManager.GetString("talkingPetsUI", "feedback_wnd_success_message"), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.RemoveLastWindowsInStack(3);
                    UnitySingleton<App>.Instance.WindowManager.HideWindow();
                });
            };

            freq.Execute();
        }
    }
}
