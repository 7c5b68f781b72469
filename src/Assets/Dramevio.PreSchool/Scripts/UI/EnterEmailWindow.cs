/*
 * Drives the email sign-up step. The user enters an address and the server reports whether an
 * account already exists. If it does, this window hands over to the password-entry window; if not,
 * it sends a verification code and switches to a code-entry panel. Both panels live in this one
 * window: OnEnable and the SMS-send callback pick which is active, and _forceEnterCodeWindow asks
 * for the code panel to reappear after an error dialog. A verified code records the email on the
 * user profile and opens CreateUsernameWindow with the part before the @ as a suggested name.
 * Every server call goes through AppDataProvider.Load on the shared coroutine runner, and failures
 * are reported to analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dramevio.Common;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class EnterEmailWindow : AnimatedWindow
    {
        [Space]
        [Header("Enter email")]
        [SerializeField] private GameObject _enterPhoneContainer;
        [SerializeField] private InputField _emailInputField;
        [SerializeField] private Button _continueButton;

        [Header("Enter phone code")]
        [SerializeField] private GameObject _enterCodeContainer;
        [SerializeField] private InputField _phoneCodeInputField;
        [SerializeField] private Button _resendPhoneCodeButton;
        [SerializeField] private Button _submitPhoneCodeButton;
        [SerializeField] private Text _resendPhoneCodeButtonText;

        /// <summary>
        /// This is the moment after which the resend button may be pressed; UpdateResendCodeText
        /// compares it with DateTime.Now every frame.
        /// </summary>
        private DateTime _resendButtonActivationTime;
        private string _email;
        /// <summary>
        /// Set when a code is rejected, so the next OnEnable shows the code panel instead of the
        /// email panel; OnEnable clears it after that single use.
        /// </summary>
        private bool _forceEnterCodeWindow;
        
        /// <summary>
        /// Matched case-insensitively against each edit of the email field to decide whether
        /// Continue is enabled.
        /// </summary>
        private readonly Regex _validEmailRegex = new Regex("^(?!\\.)(\"([^\"\\r\\\\]|\\\\[\"\\r\\\\])*\"|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\\.)\\.)*)(?<!\\.)@[a-z0-9][\\w\\.-]*[a-z0-9]\\.[a-z][a-z\\.]*[a-z]$", RegexOptions.IgnoreCase);
        private const string _VALID_EMAIL_PATTERN = "^(?!\\.)(\"([^\"\\r\\\\]|\\\\[\"\\r\\\\])*\"|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\\.)\\.)*)(?<!\\.)@[a-z0-9][\\w\\.-]*[a-z0-9]\\.[a-z][a-z\\.]*[a-z]$";

        protected override void Start()
        {
            base.Start();
            _continueButton.onClick.AddListener(ContinueButtonClick);
            // Continue starts disabled and the field starts empty, so an address must be typed and
            // pass the regex before any request can be sent.
            _continueButton.interactable = false;
            _emailInputField.text = String.Empty;
            _emailInputField.onValueChanged.AddListener(EmailValidator);
            _resendPhoneCodeButton.onClick.AddListener(ResendPhoneCode);
            _submitPhoneCodeButton.onClick.AddListener(SubmitPhoneCode);
            _resendButtonActivationTime = Timestamp.TimestampToTime(0);
        }

        public void OnEnable()
        {
            // Exactly one of the two panels is active. The code field is emptied on every enable
            // so a previous attempt does not carry over.
            _enterPhoneContainer.SetActive(!_forceEnterCodeWindow);
            _enterCodeContainer.SetActive(_forceEnterCodeWindow);
            _phoneCodeInputField.text = String.Empty;
            if (_forceEnterCodeWindow)
            {
                // The countdown is restarted here because coroutines started on a MonoBehaviour
                // stop when its GameObject is disabled.
                StartCoroutine(UpdateResendCodeText());
            }
            _forceEnterCodeWindow = false;
        }

        private void EmailValidator(string val)
        {
            _continueButton.interactable = _validEmailRegex.IsMatch(val);
        }

        private void ContinueButtonClick()
        {
            CheckUserContact();
        }

        private void CheckUserContact()
        {
            // The address is captured once, so the SMS send, resend, verification and username
            // suggestion all use the checked address; the field itself is cleared once the code is
            // sent.
            _email = _emailInputField.text;

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            var checkUserContactReceiver = new CheckUserContactReceiver(_email);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { checkUserContactReceiver },
                DataLoadingType.Sync, success =>
                {
                    if (success)
                    {
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        // An existing account goes straight to password entry; an unknown address
                        // starts SMS verification instead.
                        if (checkUserContactReceiver.Response.exist)
                        {
                            ShowPasswordWindow();
                        }
                        else
                        {
                            SendSMSVerification();
                        }
                    }
                    else
                    {
                        AnalyticsService.ServerErrorEvent(checkUserContactReceiver.Request.FullRequestUrl);
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        ShowErrorMessageDialog("error");
                    }
                }));
        }

        private void SendSMSVerification()
        {
            var smsSendReceiver = new SMSVerificationSendReceiver(_email);
            // Logged before the request runs, carrying only the URL and a null success flag; the
            // outcome is logged separately in the callback.
            AnalyticsService.SMSSendEvent(new AnalyticsService.RequestResultTemplate(null, "URL:", smsSendReceiver.Request.FullRequestUrl));
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsSendReceiver },
                DataLoadingType.Sync, success =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (success)
                    {
                        if (smsSendReceiver.Response.Result == "Success")
                        {
                            AnalyticsService.SMSSendEvent(new AnalyticsService.RequestResultTemplate(true, null, null));
                            // The Button and BoxCollider2D on the blurred background are both
                            // disabled while the code panel is shown.
                            Dramevio.Core.Scene.Instance.BluredBackground.GetComponent<Button>().enabled = false;
                            Dramevio.Core.Scene.Instance.BluredBackground.GetComponent<BoxCollider2D>().enabled = false;
                            // This sets the time 121 seconds ahead. The first frame sees a dt of
                            // about 120.99, which the int cast shows as 120, and the button
                            // unlocks once 1 second or less remains.
                            _resendButtonActivationTime = DateTime.Now.AddSeconds(121);
                            StartCoroutine(UpdateResendCodeText());
                            _enterPhoneContainer.SetActive(false);
                            _enterCodeContainer.SetActive(true);
                            _emailInputField.text = String.Empty;
                        }
                        else
                        {
                            AnalyticsService.SMSSendEvent(new AnalyticsService.RequestResultTemplate(false, smsSendReceiver.Response.ErrorCode.ToString(), smsSendReceiver.Response.ErrorDescription));
                            // Each server error code maps to a localization key, and some codes
                            // share a key. Any unlisted code, such as 1 or 10, shows the generic
                            // error.
                            switch (smsSendReceiver.Response.ErrorCode)
                            {
                                case 2:
                                    ShowErrorMessageDialog("sms_verification_error_code_2");
                                    break;
                                case 3:
                                    ShowErrorMessageDialog("register_verification_wnd_phone_taken");
                                    break;
                                case 4:
                                    ShowErrorMessageDialog("login_112326_error");
                                    break;
                                case 5:
                                    ShowErrorMessageDialog("register_verification_wnd_phone_taken");
                                    break;
                                case 6:
                                    ShowErrorMessageDialog("login_160022_error");
                                    break;
                                case 7:
                                    ShowErrorMessageDialog("login_160022_error");
                                    break;
                                case 8:
                                    ShowErrorMessageDialog("enter_phone_wrong_format_message");
                                    break;
                                case 9:
                                    ShowErrorMessageDialog("login_172001_error");
                                    break;
                                default:
                                    ShowErrorMessageDialog("error");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        AnalyticsService.ServerErrorEvent(smsSendReceiver.Request.FullRequestUrl);
                        ShowErrorMessageDialog("error");
                    }
                }));
        }

        /// <summary>
        /// Sends a new code to the captured address. Only a successful response restarts the
        /// 121-second lockout; any failure shows the generic error and leaves the timer unchanged.
        /// </summary>
        private void ResendPhoneCode()
        {
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            var smsSendReceiver =new SMSVerificationSendReceiver(_email);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsSendReceiver },
                DataLoadingType.Sync, success =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (success && smsSendReceiver.Response.Result == "Success")
                    {
                        _resendButtonActivationTime = DateTime.Now.AddSeconds(121);
                    }
                    else
                    {
                        ShowErrorMessageDialog("error");
                    }
                }));
        }

        private void SubmitPhoneCode()
        {
            // Codes shorter than 4 characters are rejected locally with no request: "123" fails,
            // while "1234" is sent to the server.
            if (_phoneCodeInputField.text.Length < 4)
            {
                // Set before the dialog so that, if the window is enabled again, OnEnable opens it
                // on the code panel.
                _forceEnterCodeWindow = true;
                AnalyticsService.UserErrorEvent("Phone code length < 4");
                ShowErrorMessageDialog("register_verification_wnd_code_confirmation_wrong_code");
            }
            else
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Show();
                // The request carries the captured address, the typed code and the current UserID
                // from AuthSettings.
                var smsVerifyReceiver = new SMSVerificationVerifyReceiver(_email, _phoneCodeInputField.text, AppSettings.Instance.AuthSettings.UserID);
                AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(null, "URL:", smsVerifyReceiver.Request.FullRequestUrl));
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsVerifyReceiver },
                    DataLoadingType.Sync, success =>
                    {
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        if (success)
                        {
                            if (smsVerifyReceiver.Response.Result == "Success")
                            {
                                AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(true, null, null));
                                // On success the email is stored as verified on the profile before
                                // the username step opens.
                                AppSettings.Instance.UserProfile.Email = _email;
                                AppSettings.Instance.UserProfile.EmailVerified = 1;
                                ShowCreateUsernameWindow();
                            }
                            else
                            {
                                AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(false, smsVerifyReceiver.Response.ErrorCode.ToString(), smsVerifyReceiver.Response.ErrorDescription));
                                // Codes 2 and 6 set _forceEnterCodeWindow to keep the user on code
                                // entry, code 3 has its own message, and anything else shows the
                                // unknown-error text.
                                if (smsVerifyReceiver.Response.ErrorCode == 2 || smsVerifyReceiver.Response.ErrorCode == 6)
                                {
                                    _forceEnterCodeWindow = true;
                                    ShowErrorMessageDialog("register_verification_wnd_code_confirmation_wrong_code");
                                }
                                else if (smsVerifyReceiver.Response.ErrorCode == 3)
                                {
                                    ShowErrorMessageDialog("sms_verification_error_code_3");
                                }
                                else
                                {
                                    ShowErrorMessageDialog("forgot_password_wnd_unknown_error_message");
                                }
                            }
                        }
                        else
                        {
                            AnalyticsService.ServerErrorEvent(smsVerifyReceiver.Request.FullRequestUrl);
                            ShowErrorMessageDialog("forgot_password_wnd_unknown_error_message");
                        }
                    }));
            }
        }

        /// <summary>
        /// Loops once per frame until this component's GameObject is disabled. The label and button
        /// follow the remaining time: with 45.7 seconds left the label shows the base text plus 45
        /// and the button is off; at 1 second or less it shows only the base text and the button is
        /// on. Interactable is written only when it differs from the wanted value.
        /// </summary>
        private IEnumerator UpdateResendCodeText()
        {
            while (true)
            {
                var baseString = LocalizationManager.GetString("talkingPetsUI", "register_verification_wnd_code_confirmation_resend");
                var dt = (_resendButtonActivationTime - DateTime.Now).TotalSeconds;
                if (dt > 1)
                {
                    _resendPhoneCodeButtonText.text = baseString + " " + (int)dt;
                    if (_resendPhoneCodeButton.interactable)
                    {
                        _resendPhoneCodeButton.interactable = false;
                    }
                }
                else
                {
                    _resendPhoneCodeButtonText.text = baseString;
                    if (!_resendPhoneCodeButton.interactable)
                    {
                        _resendPhoneCodeButton.interactable = true;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Hides this window, then opens CreateUsernameWindow from the hide callback and suggests
        /// the text before the first @: an address name@host gives "name". The regex that gates
        /// Continue requires an @, so IndexOf finds one for a checked address.
        /// </summary>
        private void ShowCreateUsernameWindow()
        {
            App.Instance.WindowManager.HideWindow(() =>
            {
                var window = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowCreateUsername, true);
                var index = _email.IndexOf("@", StringComparison.Ordinal);
                var mailName = _email.Substring(0, index);
                (window as CreateUsernameWindow).Init(_email, mailName);
            }, false);
        }

        /// <summary>
        /// Passes the address and false to EnterPasswordWindow.Init. The new window opens only from
        /// the hide callback, after this one is hidden.
        /// </summary>
        private void ShowPasswordWindow()
        {
            App.Instance.WindowManager.HideWindow(() =>
            {
                var window = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowEnterPassword, false);
                (window as EnterPasswordWindow).Init(_email, false);
            }, false);
        }

        /// <summary>
        /// The title always uses the localized "error" key, and the OK callback calls HideWindow
        /// with no follow-up action.
        /// </summary>
        private void ShowErrorMessageDialog(string message)
        {
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                LocalizationManager.GetString("talkingPetsUI", message), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => { App.Instance.WindowManager.HideWindow(null, false); });
        }
    }
}
