/*
 * Final sign-up or password-change step: the user types a password twice, and the window then
 * either registers a new account or updates an existing account's password. InitForPhone or
 * InitForEmail sets the contact, the mode flags and the label, and one of them must run before
 * submit, because the request sends the stored contact. On success, AppSettings receives the
 * returned user and sign-in ids, the verified contact, the password and the login source. Per-user
 * data and blockers are then cleared, and the main menu scene is told about the sign-up or
 * sign-in. Failures map server error codes to localized dialogs and reset the field sprites.
 */
using System.Linq.Expressions;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Network;

namespace Dramevio.PreSchool.UI
{
    public class CreatePasswordWindow : AnimatedWindow
    {
        /// <summary>
        /// Shows the contact being registered: either a filtered phone number, or the email and
        /// username on two lines.
        /// </summary>
        [SerializeField] private Text _userPhoneText;
        [SerializeField] private InputField _passwordInputField;
        [SerializeField] private InputField _repeatInputField;
        [SerializeField] private Sprite _normalBackground;
        [SerializeField] private Sprite _errorBackground;
        [SerializeField] private Button _submitButton;

        /// <summary>
        /// The requests are kept in fields so the failure handlers can send the request URL to
        /// analytics when no parsed response arrives.
        /// </summary>
        private RegisterAPIRequest _registerRequest = null;
        private UpdateUserInfoRequest _updateUserInfoRequest = null;
        /// <summary>
        /// True selects RegisterAPIRequest and false selects UpdateUserInfoRequest. _viaPhone
        /// decides whether the contact is stored as phone or email and which login source is
        /// recorded; both flags start true.
        /// </summary>
        private bool _needRegister = true;
        private bool _viaPhone = true;

        private string _contact;
        private string _username;

        protected override void Start()
        {
            base.Start();
            _submitButton.onClick.AddListener(OnSubmitBtnClick);
        }

        /// <summary>
        /// Both password fields are emptied each time the window becomes active, so text from an
        /// earlier visit is not resubmitted.
        /// </summary>
        private void OnEnable()
        {
            _passwordInputField.text = string.Empty;
            _repeatInputField.text = string.Empty;
        }

        public void InitForPhone(string userPhone, bool needRegister)
        {
            _contact = userPhone;
            // Phone mode may either register or update a password, as the caller decides;
            // _username is left as it was.
            _needRegister = needRegister;
            _viaPhone = true;
            _userPhoneText.text = UserProfileUtils.FilteredPhone(userPhone);
        }

        public void InitForEmail(string email, string username)
        {
            _contact = email;
            _username = username;
            // Email mode always registers, and the request carries the username chosen in
            // CreateUsernameWindow.
            _needRegister = true;
            _viaPhone = false;
            _userPhoneText.text = email + "\n" + username;
        }

        public void OnSubmitBtnClick()
        {
            var password = _passwordInputField.text;
            var repeat = _repeatInputField.text;
            
            // A failed check has already shown its own dialog and marked the fields, so no spinner
            // appears and nothing is sent.
            if (!ValidateFields(password, repeat)) return;
            
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            CreateOrUpdatePassword(_contact, password);
        }

        /// <summary>
        /// Public and takes any InputField; it restores that field's normal background sprite.
        /// </summary>
        public void ResetImage(InputField field)
        {
            field.GetComponent<Image>().sprite = _normalBackground;
        }

        /// <summary>
        /// The empty check comes first, then equality. "" with "" fails as required, "abc" with
        /// "abd" fails as a mismatch, and "abc" with "abc" passes; no length or strength rule is
        /// applied.
        /// </summary>
        private bool ValidateFields(string password, string passwordRepeat)
        {
            if(string.IsNullOrEmpty(password))
            {
                ShowPasswordRequiredError();
                return false;
            }

            if(password != passwordRepeat)
            {
                ShowPasswordNotSameError();
                return false;
            }

            return true;
        }

        private void CreateOrUpdatePassword(string contact, string password)
        {
            Debug.LogFormat("Create password for contact: {0}", contact);
            if (_needRegister)
            {
                // The success lambda captures contact and password so the handler stores exactly
                // the values that were sent.
                _registerRequest = new RegisterAPIRequest(App.Instance.ServerInfo.apiHost, contact, password, _viaPhone, _username);
                _registerRequest.OnResponseSuccess += (sender, response) => OnRegisterSuccess(sender, response, contact, password);
                _registerRequest.OnResponseFailure += OnRegisterFailure;
                _registerRequest.Execute();
                // This URL event is logged after Execute has been called, and the outcome is
                // logged again from the success or failure handler.
                AnalyticsService.RegisterEvent(contact, new AnalyticsService.RequestResultTemplate(null, "URL:", _registerRequest.FullRequestUrl));
            }
            else
            {
                _updateUserInfoRequest = new UpdateUserInfoRequest(App.Instance.ServerInfo.apiHost, contact, password);
                _updateUserInfoRequest.OnResponseSuccess += (sender, response) => OnUpdatePasswordSuccess(sender, response, contact, password);
                _updateUserInfoRequest.OnResponseFailure += OnUpdatePasswordFailure;
                _updateUserInfoRequest.Execute();
                AnalyticsService.UpdateUserPhoneEvent(new AnalyticsService.RequestResultTemplate(null, "URL:", _updateUserInfoRequest.FullRequestUrl));
            }
        }

        private void OnRegisterSuccess(object sender, object response, string contact, string password)
        {
            RegisterAPIResponse result = response as RegisterAPIResponse;

            // A response delivered as success but whose Result is not "Success" goes to the
            // failure handler, so its error code is reported and shown.
            if (result.Result == "Success")
            {
                Debug.Log("OnRegisterSuccess == Success");

                AnalyticsService.RegisterEvent(contact, new AnalyticsService.RequestResultTemplate(true, null, null));

                // The ids returned by the server are written to AuthSettings before the scene is
                // notified.
                AppSettings.Instance.AuthSettings.UserID = result.UserId;
                AppSettings.Instance.AuthSettings.SigninID = result.SigninId;

                if (_viaPhone)
                {
                    AppSettings.Instance.UserProfile.Phone = contact;
                    AppSettings.Instance.UserProfile.PhoneVerified = 1;
                }
                else
                {
                    AppSettings.Instance.UserProfile.Email = contact;
                    AppSettings.Instance.UserProfile.EmailVerified = 1;
                }

                AppSettings.Instance.AuthSettings.Password = password;
                AppSettings.Instance.AuthSettings.LoginSource = _viaPhone ? AppSettings.AuthorizationSettings.LoginSources.Phone : AppSettings.AuthorizationSettings.LoginSources.Email;
                AppSettings.Instance.UserProfile.VerificationRequired = result.VerificationRequired;
                ResetInputFields();
                // Per-user map data, the session and progress blockers and the unlockable rewards
                // are all cleared before OnSignUpSuccess runs.
                App.Instance.MapModel.ClearUserSpecificData();
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();
                UnlockableRewards.Instance.Clear();
                HardwareBackable = true;
                (Dramevio.Core.Scene.Instance as MainMenuScene).OnSignUpSuccess();
            }
            else
            {
                OnRegisterFailure(sender, response);
            }
        }

        /// <summary>
        /// A response that casts to RegisterAPIResponse is shown by error code: 1 and 2 have their
        /// own keys and any other code gets the unknown-error key. A null cast shows the connection
        /// message instead. The spinner shown at submit is hidden at the end in both branches.
        /// </summary>
        private void OnRegisterFailure(object sender, object response)
        {
            ResetInputFieldsImages();
            RegisterAPIResponse result = response as RegisterAPIResponse;

            if (result != null)
            {
                Debug.Log("OnRegisterFailure. code: " + result.ErrorCode);
                Debug.Log("result of ErrorDescription: " + result.ErrorDescription);

                AnalyticsService.RegisterEvent(_contact, new AnalyticsService.RequestResultTemplate(false, result.ErrorCode.ToString(), result.ErrorDescription));

                if (result.ErrorCode == 1)
                {
                    ShowMessageDialog("message", "register_wnd_username_exists_error_message");
                }
                else if (result.ErrorCode == 2)
                {
                    ShowMessageDialog("message", "register_error_code_2");

                }
                else
                {
                    ShowMessageDialog("message", "register_wnd_unknown_error_message");
                }
            }
            else
            {
                Debug.Log("OnRegisterFailure result is null.");
                AnalyticsService.ServerErrorEvent(_registerRequest.FullRequestUrl);
                ShowMessageDialog("error", "check_connection_message");
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

        /// <summary>
        /// Mirrors OnRegisterSuccess for the password-update path, but VerificationRequired is not
        /// copied and the scene receives OnSignInSuccess instead of OnSignUpSuccess.
        /// </summary>
        private void OnUpdatePasswordSuccess(object sender, object response, string contact, string password)
        {
            UpdateUserInfoResponse result = response as UpdateUserInfoResponse;

            if (result.Result == "Success")
            {
                Debug.Log("OnUpdateUserPassword == Success");

                AnalyticsService.UpdateUserPhoneEvent(new AnalyticsService.RequestResultTemplate(true, null, null));

                AppSettings.Instance.AuthSettings.UserID = result.UserId;
                AppSettings.Instance.AuthSettings.SigninID = result.SigninId;

                if (_viaPhone)
                {
                    AppSettings.Instance.UserProfile.Phone = contact;
                    AppSettings.Instance.UserProfile.PhoneVerified = 1;
                }
                else
                {
                    AppSettings.Instance.UserProfile.Email = contact;
                    AppSettings.Instance.UserProfile.EmailVerified = 1;
                }

                AppSettings.Instance.AuthSettings.Password = password;
                AppSettings.Instance.AuthSettings.LoginSource = _viaPhone ? AppSettings.AuthorizationSettings.LoginSources.Phone : AppSettings.AuthorizationSettings.LoginSources.Email;
                ResetInputFields();
                App.Instance.MapModel.ClearUserSpecificData();
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();
                UnlockableRewards.Instance.Clear();
                HardwareBackable = true;
                (Dramevio.Core.Scene.Instance as MainMenuScene).OnSignInSuccess();
            }
            else
            {
                OnUpdatePasswordFailure(sender, response);
            }
        }

        /// <summary>
        /// Follows OnRegisterFailure's pattern, except that code 1 has its own key, code 2 shows
        /// the username-exists message, and no error description is sent to analytics.
        /// </summary>
        private void OnUpdatePasswordFailure(object sender, object response)
        {
            ResetInputFieldsImages();
            UpdateUserInfoResponse result = response as UpdateUserInfoResponse;
            
            if (result != null)
            {
                Debug.Log("OnUpdatePasswordFailure. code: " + result.ErrorCode);

                AnalyticsService.UpdateUserPhoneEvent(new AnalyticsService.RequestResultTemplate(false, result.ErrorCode.ToString(), null));

                if (result.ErrorCode == 1)
                {
                    ShowMessageDialog("message", "update_user_info_error_code_1");
                }
                else if (result.ErrorCode == 2)
                {
                    ShowMessageDialog("message", "register_wnd_username_exists_error_message");
                }
                else
                {
                    ShowMessageDialog("error", "error");
                }
            }
            else
            {
                Debug.Log("OnUpdatePasswordFailure result is null.");
                AnalyticsService.ServerErrorEvent(_updateUserInfoRequest.FullRequestUrl);
                ShowMessageDialog("error", "check_connection_message");
            }
            
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

        #region ShowDialogs

        /// <summary>
        /// Both fields are reset first and then only the password field is marked, so an old mark
        /// on the repeat field goes away.
        /// </summary>
        private void ShowPasswordRequiredError()
        {
            ResetInputFieldsImages();
            AnalyticsService.UserErrorEvent("Empty password");
            ShowRegisterHint();

            _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
        }

        /// <summary>
        /// Both fields are marked because either one may hold the wrong text.
        /// </summary>
        private void ShowPasswordNotSameError()
        {
            ResetInputFieldsImages();

            _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
            _repeatInputField.GetComponent<Image>().sprite = _errorBackground;
            AnalyticsService.UserErrorEvent("Passwords comparison error");
            ShowMessageDialog("message", "register_wnd_password_compare_warning");
        }

        private void ShowRegisterHint()
        {
            ShowMessageDialog("message", "register_wnd_fields_hint");
        }

        #endregion

        #region Utils

        /// <summary>
        /// Public; clears the error sprites and the text of both password fields, and the success
        /// handlers call it before the scene is notified.
        /// </summary>
        public void ResetInputFields()
        {
            ResetInputFieldsImages();
            ResetInputFieldsText();
        }

        private void ResetInputFieldsImages()
        {
            _passwordInputField.GetComponent<Image>().sprite = _normalBackground;
            _repeatInputField.GetComponent<Image>().sprite = _normalBackground;
        }

        private void ResetInputFieldsText()
        {
            _passwordInputField.text = string.Empty;
            _repeatInputField.text = string.Empty;
        }

        /// <summary>
        /// Title and message are both keys in the "talkingPetsUI" table, and the OK callback calls
        /// HideWindow with no follow-up action.
        /// </summary>
        private void ShowMessageDialog(string title, string message)
        {
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", title),
                LocalizationManager.GetString("talkingPetsUI", message)
                , Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                {
                    App.Instance.WindowManager.HideWindow(null, false);
                });
        }

        #endregion
    }
}
