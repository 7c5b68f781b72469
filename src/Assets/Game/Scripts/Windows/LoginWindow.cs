/*
 * Provides the login form: it checks the trimmed username and password and sends a LoginRequest to
 * the configured API host. On success it stores the returned ids, the password and the nickname in
 * AppSettings and resets per-user singletons. It then lets the main menu finish if that is the
 * current scene. Failures reach one handler, which marks fields with the error background and
 * shows a localized dialog. The loading spinner shown before the request is hidden on failure or
 * on success outside the main menu.
 */
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class LoginWindow : AnimatedWindow
    {

        [SerializeField]
        private InputField _userNameInputField;
        [SerializeField]
        private InputField _passwordInputField;
        [SerializeField]
        private Sprite _normalBackground;
        [SerializeField]
        private Sprite _errorBackground;

        /// <summary>
        /// Validation runs before the spinner, so the spinner shows only when a request is really
        /// sent.
        /// </summary>
        public void OnSubmitBtnClick()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap", false);

            var username = _userNameInputField.text.Trim();
            var password = _passwordInputField.text.Trim();

            if (ValidateFields(username, password))
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
                Login(username, password);
            }
        }

        public void OnForgotPassBtnClick()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap", false);

            var forgotPassWindow = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                UnitySingleton<App>.Instance.WindowManager.WindowForgotPassword) as ForgotPassWindow;
            // The untrimmed username text is passed on to prefill the forgot-password window.
            forgotPassWindow.SupposedInput = _userNameInputField.text;
        }

        bool ValidateFields(string username, string password)
        {
            // The username is checked first, so only one error dialog appears per submit.
            if (string.IsNullOrEmpty(username))
            {
                ShowUserNameRequiredError();
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                ShowPasswordRequiredError();
                return false;
            }
            return true;
        }

        private void ShowUserNameRequiredError()
        {
            // Both backgrounds are reset first, so only the offending field shows the error
            // background.
            ResetInputFieldImages();
            _userNameInputField.GetComponent<Image>().sprite = _errorBackground;
            ShowMessageDialog("login_empty_username");
        }

        private void ShowPasswordRequiredError()
        {
            ResetInputFieldImages();
            _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
            ShowMessageDialog("login_empty_password");
        }

        private void Login(string username, string password)
        {
            Debug.LogFormat("Login existing user: userName: {0}", username);

            LoginRequest request = new LoginRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, username, password);
            // The lambda captures the password so the success handler can save it to the auth
            // settings.
            request.OnResponseSuccess += (sender, response) => OnSignInSuccess(sender, response, password);
            request.OnResponseFailure += OnSingInFailure;
            request.Execute();
        }

        private void OnSignInSuccess(Common.Requests.Core.IAppDataRequest sender, object responce, string password)
        {
            var responseData = responce as LoginResponse;

            // Success needs a LoginResponse with Result "Success"; a null or non-matching response
            // goes on to the failure handler.
            if (responseData != null && responseData.Result == "Success")
            {
                Debug.Log("user id: " + responseData.UserId);

                AppSettings.Instance.AuthSettings.IsAnonUser = false;
                AppSettings.Instance.AuthSettings.UserID = responseData.UserId;
                AppSettings.Instance.AuthSettings.SigninID = responseData.SigninId;
                AppSettings.Instance.AuthSettings.Password = password;
                AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.Dramevio;
                AppSettings.Instance.UserProfile.NickName = responseData.NickName;
                ResetInputFields();

                // After a user switch, the map model is dropped and the session, progress and
                // reward singletons are cleared.
                UnitySingleton<App>.Instance.MapModel = null;
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();
                UnlockableRewards.Instance.Clear();

                // On the main menu, that scene's OnSignInSuccess takes over and the spinner is
                // left as it is; elsewhere the spinner is hidden here.
                if (Scene.Instance is MainMenuScene)
                    (Scene.Instance as MainMenuScene).OnSignInSuccess();
                else
                    UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }
            else
            {
                if (responseData != null)
                {
                    Debug.Log("respData.Result = " + responseData.Result);
                    Debug.Log("respData.ErrorDescription = " + responseData.ErrorDescription);
                    Debug.Log("respData.ErrorCode = " + responseData.ErrorCode);
                }

                OnSingInFailure(sender, responce);
            }
        }

        private void OnSingInFailure(object sender, object response)
        {
            ResetInputFieldImages();

            var responseData = response as LoginResponse;
            if (responseData != null)
            {
                Debug.LogError("respData.ErrorCode = " + responseData.ErrorCode);
                // Error codes 1 and 2 mark both fields and show the not-exists message; any other
                // code gets the generic error.
                if (responseData.ErrorCode == 1 || responseData.ErrorCode == 2)
                {
                    _userNameInputField.GetComponent<Image>().sprite = _errorBackground;
                    _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
                    ShowMessageDialog("login_wnd_not_exists_error_message");
                }
                else
                {
                    ShowMessageDialog("forgot_password_wnd_unknown_error_message");
                }
            }
            else
            {
                // Without a LoginResponse, the dialog asks for a connection when the network is
                // unreachable and shows the generic error otherwise.
                ShowMessageDialog(!AppSettings.NetworkReachable
                    ? "network_error_wnd_connection_required_message"
                    : "forgot_password_wnd_unknown_error_message");
            }

            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

        public void ResetImage(InputField field)
        {
            field.GetComponent<Image>().sprite = _normalBackground;
        }

        public void ResetInputFields()
        {
            ResetInputFieldImages();
            ResetInputFieldTexts();
        }

        private void ResetInputFieldImages()
        {
            _userNameInputField.GetComponent<Image>().sprite = _normalBackground;
            _passwordInputField.GetComponent<Image>().sprite = _normalBackground;
        }

        private void ResetInputFieldTexts()
        {
            _userNameInputField.text = string.Empty;
            _passwordInputField.text = string.Empty;
        }

        private void ShowMessageDialog(string message)
        {
            // The title and body both come from the talkingPetsUI table, and pressing OK hides the
            // window through HideWindow(null).
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "message"),
                LocalizationManager.GetString("talkingPetsUI", message),
                Dialog.WindowStyle.Red, Dialog.ButtonType.Ok,
                () => { UnitySingleton<App>.Instance.WindowManager.HideWindow(null); });
        }
    }
}
