/*
 * Asks an existing user for the password of a known phone contact and signs them in. Init has to
 * run first to set the contact and login source. The submit button then trims and checks the
 * password, shows the loading spinner and sends a LoginRequest. On success, the user ID, signin
 * ID, password, login source and nickname are stored in AppSettings, per-user data is cleared and
 * control passes to the main menu scene. A result other than "Success" goes to the same failure
 * handler as a transport failure, which marks the field, shows a localized message and hides the
 * spinner.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.Common.Localization;
using Dramevio.PreSchool.Blocker;
using static Dramevio.Core.AppSettings;

namespace Dramevio.PreSchool.UI
{
    public class EnterPasswordWindow : AnimatedWindow
    {
        [SerializeField]
        Text _userPhoneText;

        [SerializeField]
        InputField _passwordInputField;

        [SerializeField]
        Sprite _normalBackground;

        [SerializeField]
        Sprite _errorBackground;

        [SerializeField]
        Button _submitButton;

        [SerializeField]
        Button _forgotPasswordButton;

        /// <summary>
        /// Picks the LoginSources value that is sent to analytics and saved on success: ViaPhone
        /// when true, WeChat when false. Only Init changes it.
        /// </summary>
        bool _viaPhone = true;

        /// <summary>
        /// Kept after Login returns so the failure path can report its FullRequestUrl to analytics
        /// when no LoginResponse came back.
        /// </summary>
        LoginRequest _loginRequest;

        string _contact;

        protected override void Start()
        {
            base.Start();

            _submitButton.onClick.AddListener(OnSubmitBtnClick);
            _forgotPasswordButton.onClick.AddListener(OnForgotPassBtnClick);
        }

        /// <summary>
        /// Runs each time the window becomes active, so a password typed during an earlier showing
        /// never carries over.
        /// </summary>
        void OnEnable()
        {
            _passwordInputField.text = string.Empty;
        }

        /// <summary>
        /// Both the label and the later login call use the contact, so Init must run before the
        /// user can submit. viaPhone defaults to true, so a caller passing only the contact logs in
        /// as ViaPhone. The label is the localized prompt, a newline, then the contact passed
        /// through FilteredPhone.
        /// </summary>
        public void Init(string contact, bool viaPhone = true)
        {
            _contact = contact;
            _viaPhone = viaPhone;

            _userPhoneText.text = LocalizationManager.GetString("talkingPetsUI", "wnd_continue_with_password_verify_label_mobile") + "\n" +
                                  UserProfileUtils.FilteredPhone(_contact);
        }

        void OnSubmitBtnClick()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            // Because of Trim, a password made only of spaces becomes empty and is rejected by
            // ValidateFields without any request.
            string password = _passwordInputField.text.Trim();

            if (ValidateFields(password))
            {
                // The spinner shown here is hidden only in OnSingInFailure; on success the main
                // menu scene takes over while it is still up.
                App.Instance.WindowManager.CurrentLoadingSpin.Show();
                Login(_contact, password);
            }
        }

        void OnForgotPassBtnClick()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            // The forgot-password window is prefilled with the same filtered contact that this
            // window's label shows.
            var window = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowForgotPassword, true) as ForgotPassWindow;
            window.SupposedInput = UserProfileUtils.FilteredPhone(_contact);
        }

        public void ResetImage(InputField field)
        {
            field.GetComponent<Image>().sprite = _normalBackground;
        }

        #region Login

        /// <summary>
        /// Checks only for emptiness; any non-empty trimmed password is sent to the server as it
        /// is.
        /// </summary>
        bool ValidateFields(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                ShowPasswordRequiredError();
                return false;
            }

            return true;
        }

        void Login(string contact, string password)
        {
            Debug.LogFormat("Login existing user: phone: {0}", contact);

            // Handlers are attached before Execute. The success lambda captures the password so it
            // can be stored once the server accepts it.
            _loginRequest = new LoginRequest(App.Instance.ServerInfo.apiHost, contact, password);
            _loginRequest.OnResponseSuccess += (sender, response) => OnSignInSuccess(sender, response, password);
            _loginRequest.OnResponseFailure += OnSingInFailure;
            _loginRequest.Execute();

            AuthorizationSettings.LoginSources loginSource = (_viaPhone) ? AuthorizationSettings.LoginSources.ViaPhone : AuthorizationSettings.LoginSources.WeChat;
            // Logged right after Execute as a start event: null status, "URL:" as error code and
            // the request URL as description. The outcome is logged later by the handlers.
            AnalyticsService.LoginEvent(loginSource, contact,
                new AnalyticsService.RequestResultTemplate(eventResultStatus: null,
                    eventResultErrorCode: "URL:",
                    eventResultErrorDescription: _loginRequest.FullRequestUrl));
        }

        void OnSignInSuccess(IAppDataRequest sender, object responce, string password)
        {
            var respData = responce as LoginResponse;

            // A response that is not a LoginResponse (null after the cast) and a LoginResponse
            // whose Result is not "Success" both go to the failure branch.
            if (respData != null && respData.Result == "Success")
            {
                Debug.Log("user id: " + respData.UserId);
                AuthorizationSettings.LoginSources loginSource = (_viaPhone) ? AuthorizationSettings.LoginSources.ViaPhone : AuthorizationSettings.LoginSources.WeChat;
                AnalyticsService.LoginEvent(loginSource, _contact, new AnalyticsService.RequestResultTemplate(eventResultStatus: true));

                // Credentials and source go into the shared AppSettings before the per-user caches
                // are cleared and the scene is told about the sign-in.
                AppSettings.Instance.AuthSettings.UserID = respData.UserId;
                AppSettings.Instance.AuthSettings.SigninID = respData.SigninId;
                AppSettings.Instance.AuthSettings.Password = password;
                AppSettings.Instance.AuthSettings.LoginSource = loginSource;
                AppSettings.Instance.UserProfile.NickName = respData.NickName;

                // Clears both the text and the error sprite, so the next showing starts blank.
                ResetInputFields();

                // Clears map data and the session, progress and reward blockers, so nothing from a
                // previous user carries into the new session.
                App.Instance.MapModel.ClearUserSpecificData();
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();
                UnlockableRewards.Instance.Clear();

                this.HardwareBackable = true;

                (Core.Scene.Instance as MainMenuScene).OnSignInSuccess();

            }
            else
            {
                if (respData != null)
                {
                    Debug.Log("respData.Result = " + respData.Result);
                    Debug.Log("respData.ErrorDescription = " + respData.ErrorDescription);
                    Debug.Log("respData.ErrorCode = " + respData.ErrorCode);
                }
                // Passes the original response on. A LoginResponse with a failed result gets the
                // error-code handling, while a null response reaches the network branch.
                OnSingInFailure(sender, responce);
            }
        }

        void OnSingInFailure(object sender, object response)
        {
            // The sprite is reset first, so only the branch that applies sets the error
            // background.
            ResetInputFieldImages();

            var respData = response as LoginResponse;

            if (respData != null)
            {
                Debug.LogError("respData.ErrorCode = " + respData.ErrorCode);

                AuthorizationSettings.LoginSources loginSource = (_viaPhone) ? AuthorizationSettings.LoginSources.ViaPhone : AuthorizationSettings.LoginSources.WeChat;
                AnalyticsService.LoginEvent(loginSource, _contact, new AnalyticsService.RequestResultTemplate(false, respData.ErrorCode.ToString(), respData.ErrorDescription));

                // Only codes 1, 2 and 3 mark the field red. Codes 1 and 2 show the same message,
                // and any other code shows the generic unknown-error text.
                if (respData.ErrorCode == 1 || //Username does not exist
                    respData.ErrorCode == 2) //Password incorrect
                {
                    _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
                    ShowMessageDialog("login_wnd_not_exists_error_message");
                }
                else if (respData.ErrorCode == 3) //SPID incorrect
                {
                    _passwordInputField.GetComponent<Image>().sprite = _errorBackground;
                    ShowMessageDialog("login_wnd_check_other_spid_error_message");
                }
                else
                {
                    ShowMessageDialog("forgot_password_wnd_unknown_error_message");
                }
            }
            else
            {
                AnalyticsService.ServerErrorEvent(_loginRequest.FullRequestUrl);
                // With no LoginResponse, the message depends on NetworkReachable: the
                // connection-required text when offline, otherwise the unknown-error text.
                ShowMessageDialog(AppSettings.NetworkReachable ? "forgot_password_wnd_unknown_error_message" : "network_error_wnd_connection_required_message");
            }

            // Reached on every failure path, closing the spinner opened in OnSubmitBtnClick.
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

        void ShowPasswordRequiredError()
        {
            ResetInputFieldImages();

            _passwordInputField.GetComponent<Image>().sprite = _errorBackground;

            AnalyticsService.UserErrorEvent("Empty password");

            ShowMessageDialog("login_empty_password");
        }

        #endregion

        #region Input fields

        public void ResetInputFields()
        {
            ResetInputFieldImages();
            ResetInputFieldTexts();
        }

        void ResetInputFieldImages()
        {
            _passwordInputField.GetComponent<Image>().sprite = _normalBackground;
        }

        void ResetInputFieldTexts()
        {
            _passwordInputField.text = string.Empty;
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// The title is the localized "message" key, the body is the given key, and pressing OK
        /// calls HideWindow(null).
        /// </summary>
        void ShowMessageDialog(string message)
        {
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "message"),
                                     LocalizationManager.GetString("talkingPetsUI", message),
                                     Dialog.WindowStyle.Red,
                                     Dialog.ButtonType.Ok,
                                     () =>
                                     {
                                         App.Instance.WindowManager.HideWindow(null);
                                     });
        }

        #endregion
    }
}
