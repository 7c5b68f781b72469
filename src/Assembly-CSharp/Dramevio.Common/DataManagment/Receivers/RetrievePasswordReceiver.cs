/*
 * Sends a password-reset request for one email address and turns its outcome into a localized
 * dialog. The constructor builds the request from the API host, the email and the current UI
 * language, and subscribes both handlers; ReceiveInternal only executes it. On success it reports
 * completion, hides the current window and shows the check-mailbox message with the email filled
 * in. On failure it tries to read a JSON error code from the error text to pick a message, and
 * falls back to the unknown-error text. Both handlers call FireOnReceive with true, so the dialog,
 * not the flag, carries the outcome.
 */
using Newtonsoft.Json;

using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;

using Dramevio.Core;

using Dramevio.PreSchool.UI;

using System;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class RetrievePasswordReceiver : BaseReceiver
    {
        RetrievePasswordRequest _request;
        string _email;
        private const string UNKNOWN_ERROR = "forgot_password_wnd_unknown_error_message";
        private const string INVALID_EMAIL = "register_wnd_invalid_email_warning";
        private const string UNKNOWN_EMAIL = "forgot_password_wnd_unknown_email_error_message";
        private const string UNKNOWN_PHONE_NUMBER = "forgot_password_wnd_unknown_phone_error_message";
        private const string CHECK_MAILBOX = "forgot_password_wnd_check_mailbox_message";
        private const string DICTIONARY = "talkingPetsUI";
        /// <summary>
        /// Placeholder token in the localized check-mailbox text that is replaced with the entered
        /// email before display.
        /// </summary>
        private const string EMAIL_TEMPLATE = "XXXX";

        public RetrievePasswordReceiver(string email) : base (true)
        {
            _email = email;
            _request = new RetrievePasswordRequest(App.Instance.ServerInfo.apiHost, _email, AppSettings.Instance.UserSettings.Language.ToString());
            _request.OnResponseSuccess += RetrievePasswordRequest_OnResponseSuccess;
            _request.OnResponseFailure += RetrievePasswordRequest_OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void RetrievePasswordRequest_OnResponseSuccess(IAppDataRequest sender, object e)
        {
            FireOnReceive(true, string.Empty);
            App.Instance.WindowManager.HideWindow();
            // Replace swaps every occurrence of the placeholder, so a message that names the
            // address twice gets it in both places.
            Dialog.ShowMessageDialog(LocalizationManager.GetString(DICTIONARY, CHECK_MAILBOX).Replace(EMAIL_TEMPLATE, _email), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () =>
            {
                App.Instance.WindowManager.HideWindow();
            });
        }

        private void RetrievePasswordRequest_OnResponseFailure(IAppDataRequest sender, object e)
        {
            // Default key, kept when e is not a DataError, when parsing fails, or when the error
            // code has no specific mapping.
            string localizedError = UNKNOWN_ERROR;
            DataError error = e as DataError;
            if (error != null)
            {
                Debug.Log("Forgot password error:\n" + error);

                try
                {
                    // Takes the error text from its first '{' onward as JSON. If there is no '{',
                    // IndexOf gives -1 and Substring throws; the catch below handles that. For
                    // example, text ending in {"errorCode":3} parses to code 3 and selects
                    // UNKNOWN_EMAIL.
                    string substring = error.ToString().Substring(error.ToString().IndexOf('{'));
                    DramevioResetPassResponse response = JsonConvert.DeserializeObject<DramevioResetPassResponse>(substring);
                    // Only codes 2, 3 and 7 map to specific messages; any other code keeps
                    // UNKNOWN_ERROR.
                    if (response.errorCode == 2)
                    {
                        localizedError = INVALID_EMAIL;
                    }
                    else if (response.errorCode == 3)
                    {
                        localizedError = UNKNOWN_EMAIL;
                    }
                    else if (response.errorCode == 7)
                    {
                        localizedError = UNKNOWN_PHONE_NUMBER;
                    }
                }
                catch (System.Exception)
                {
                    Debug.LogError("Forgot password request response don't deserialize");
                }
            }
            // Completion is reported with true on this failure path as well; the red dialog below
            // is what shows the error.
            FireOnReceive(true, string.Empty);
            Dialog.ShowMessageDialog(LocalizationManager.GetString(DICTIONARY, localizedError), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
            {
                App.Instance.WindowManager.HideWindow();
            });
        }

    }
}
