/*
 * Handles username-and-password sign-in. The submit handler trims both fields and checks that
 * neither is empty. It then shows the loading spinner and sends a LoginRequest, whose success and
 * failure callbacks decide the outcome. On a "Success" result the returned ids, the entered
 * password and the nickname are written into AppSettings, and user-specific map, blocker and
 * reward data are cleared. Failures mark fields with the error sprite, pick a localized message
 * from the error code or the network state, and hide the spinner.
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
    public class EnterUsernameWindow : AnimatedWindow {

        [SerializeField] private InputField _userNameInputField;
        [SerializeField] private InputField _passwordInputField;

        [SerializeField] private Sprite _normalBackground;
        [SerializeField] private Sprite _errorBackground;

        /// <summary>
        /// Name of the latest login attempt. It is set in Login before the request runs so the
        /// asynchronous callbacks can report it to analytics.
        /// </summary>
        private string _username;

        /// <summary>
        /// Kept so the failure path can report the request URL when no LoginResponse came back.
        /// Each submit replaces it with a new request.
        /// </summary>
        private LoginRequest _loginRequest;

        public void OnSubmitBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            // Both values are trimmed, so whitespace-only input counts as empty and the password
            // is sent without surrounding spaces.
            var userName = _userNameInputField.text.Trim();
            var password = _passwordInputField.text.Trim();

            if (ValidateFields(userName, password)) {
                // The spinner is shown only after validation passes. It is hidden by
                // OnSingInFailure, or by OnSignInSuccess when the current scene is not the main
                // menu.
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

                Login(userName, password);
            }
        }

        public void OnForgotPassBtnClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            var window = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                UnitySingleton<App>.Instance.WindowManager.WindowForgotPassword, true) as ForgotPassWindow;

            // Prefills the recovery window's field with the raw, untrimmed username text.
            window.SupposedInput = _userNameInputField.text;
        }

        /// <summary>
        /// The username is checked first, so when both fields are empty only the username error is
        /// shown. Returns true only when both are non-empty.
        /// </summary>
        private bool ValidateFields(string username, string password) {
            if (string.IsNullOrEmpty(username)) {
                ShowUserNameRequiredError();
                return false;
            }

            if (string.IsNullOrEmpty(password)) {
                ShowPasswordRequiredError();
                return false;
            }

            return true;
        }

        private void ShowUserNameRequiredError() {
            // Clears any earlier error sprite on both fields so that only the username field ends
            // up marked.
            ResetInputFieldImages();

            _userNameInputField.GetComponent<Image>().sprite = _errorBackground;

            AnalyticsService.UserErrorEvent("Empty username");

            ShowMessageDialog("login_empty_username");
        }

        private void ShowPasswordRequiredError() {
            ResetInputFieldImages();

            _passwordInputField.GetComponent<Image>().sprite = _errorBackground;

            AnalyticsService.UserErrorEvent("Empty password");

            ShowMessageDialog("login_empty_password");
        }

        private void Login(string username, string password) {
            _username = username;

            Debug.LogFormat("Login existing user: userName: {0}", username);

            _loginRequest = new LoginRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, username, password);

            // The lambda captures the password so the success handler can store it in AppSettings
            // without keeping it in a field.
            _loginRequest.OnResponseSuccess += (sender, response) => OnSignInSuccess(sender, response, password);
            _loginRequest.OnResponseFailure += OnSingInFailure;
            _loginRequest.Execute();

            // Logged right after Execute with a null result and the request URL. This is separate
            // from the success or failure events sent later from the callbacks.
            AnalyticsService.LoginEvent(AppSettings.AuthorizationSettings.LoginSources.Username, _username,
                new AnalyticsService.RequestResultTemplate(null, "URL:", _loginRequest.FullRequestUrl));
        }

        private void OnSignInSuccess(IAppDataRequest sender, object responce, string password) {
            var respData = responce as LoginResponse;

            // A response counts as signed in only when it is a LoginResponse whose Result is
            // exactly "Success". Anything else, including a failed cast, goes to the failure
            // handler.
            if (respData != null && respData.Result == "Success") {
                Debug.Log("user id: " + respData.UserId);

                AnalyticsService.LoginEvent(AppSettings.AuthorizationSettings.LoginSources.Username, _username,
                    new AnalyticsService.RequestResultTemplate(true));

                AppSettings.Instance.AuthSettings.UserID = respData.UserId;
                AppSettings.Instance.AuthSettings.SigninID = respData.SigninId;
                AppSettings.Instance.AuthSettings.Password = password;
                AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.Username;

                AppSettings.Instance.UserProfile.NickName = respData.NickName;

                ResetInputFields();

                // Data from any previous user is dropped: map user data and the session, progress
                // and reward stores are cleared after the new credentials are stored.
                UnitySingleton<App>.Instance.MapModel.ClearUserSpecificData();

                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();
                UnlockableRewards.Instance.Clear();

                // Outside the main menu scene only the spinner is hidden. In the main menu the
                // scene's OnSignInSuccess is called instead, and this handler does not hide the
                // spinner itself.
                if (Scene.Instance is MainMenuScene == false) {
                    UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                }
                else {
                    ((MainMenuScene)Scene.Instance).OnSignInSuccess();
                }
            }
            else {
                if (respData != null) {
                    Debug.Log("respData.Result = " + respData.Result);
                    Debug.Log("respData.ErrorDescription = " + respData.ErrorDescription);
                    Debug.Log("respData.ErrorCode = " + respData.ErrorCode);
                }
                // Forwards the same response, so a LoginResponse with a non-success result reaches
                // the error-code branch of the failure handler.
                OnSingInFailure(sender, responce);
            }
        }

        private void OnSingInFailure(object sender, object response) {
            ResetInputFieldImages();

            // A LoginResponse means the server answered with an error. Any other response object,
            // including null, is treated as a server or network failure.
            if (response is LoginResponse respData) {
                Debug.LogError("respData.ErrorCode = " + respData.ErrorCode);

                AnalyticsService.LoginEvent(AppSettings.AuthorizationSettings.LoginSources.Username, _username,
                    new AnalyticsService.RequestResultTemplate(false, respData.ErrorCode.ToString(),
                        respData.ErrorDescription));

                // Codes 1, 2, 20 and 22 share one message, and code 3 gets another; both branches
                // mark the two fields. Any other code shows the generic unknown-error message and
                // leaves the fields unmarked.
                if (respData.ErrorCode == 1 || respData.ErrorCode == 2 || respData.ErrorCode == 20 || respData.ErrorCode == 22) {
                    _userNameInputField.GetComponent<Image>().sprite = _errorBackground;
                    _passwordInputField.GetComponent<Image>().sprite = _errorBackground;

                    ShowMessageDialog("login_wnd_not_exists_error_message");
                }
                else if (respData.ErrorCode == 3) {
                    _userNameInputField.GetComponent<Image>().sprite = _errorBackground;
                    _passwordInputField.GetComponent<Image>().sprite = _errorBackground;

                    ShowMessageDialog("login_wnd_check_other_spid_error_message");
                }
                else {
                    ShowMessageDialog("forgot_password_wnd_unknown_error_message");
                }
            }
            else {
                AnalyticsService.ServerErrorEvent(_loginRequest.FullRequestUrl);

                // When the network is reachable the failure is reported as unknown; otherwise the
                // connection-required message is shown.
                ShowMessageDialog(AppSettings.NetworkReachable
                    ? "forgot_password_wnd_unknown_error_message"
                    : "network_error_wnd_connection_required_message");
            }

            // Reached on every failure path, including failures forwarded from OnSignInSuccess.
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

        /// <summary>
        /// Restores the normal sprite on whichever field is passed in, not only the two fields of
        /// this window.
        /// </summary>
        public void ResetImage(InputField field) {
            field.GetComponent<Image>().sprite = _normalBackground;
        }

        public void ResetInputFields() {
            ResetInputFieldImages();
            ResetInputFieldTexts();
        }

        private void ResetInputFieldImages() {
            _userNameInputField.GetComponent<Image>().sprite = _normalBackground;
            _passwordInputField.GetComponent<Image>().sprite = _normalBackground;
        }

        private void ResetInputFieldTexts() {
            _userNameInputField.text = string.Empty;
            _passwordInputField.text = string.Empty;
        }

        /// <summary>
        /// The argument is a localization key in the talkingPetsUI table. The title always uses the
        /// "message" key, and pressing Ok hides the top window through the WindowManager.
        /// </summary>
        private void ShowMessageDialog(string message) {
            Dialog.ShowMessageDialog(
                LocalizationManager.GetString("talkingPetsUI", "message"),
                LocalizationManager.GetString("talkingPetsUI", message),
                Dialog.WindowStyle.Red,
                Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow();
                });
        }
    }
}
