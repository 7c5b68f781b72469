/*
 * Runs a two-step phone verification in one window: a number screen, then an SMS code screen. With
 * IsWeChat set, the continue button checks that the number is not already in use for UnionID.
 * Otherwise it asks the server for the number's status and then sends an SMS, opens a password
 * window or shows an error. A successful SMS send swaps the containers, starts a 121-second resend
 * cooldown and disables the blurred background. Submitting the code verifies it, saves the phone
 * to the profile, then runs OnVerificationSuccess once or opens the enter- or create-password
 * window. _phoneNumber, _phoneCheckStatus and _passwordExists carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.UI;
using static Dramevio.Core.AppSettings;

namespace Dramevio.PreSchool.UI
{
    public class EnterPhoneWindow : AnimatedWindow
    {
        /// <summary>
        /// Prefix put in front of the typed digits for server calls. PhoneLengthValidator rejects
        /// any input that starts with it.
        /// </summary>
        private const string _CODE = "86";
        /// <summary>
        /// Holds the number in the form the last step needs. In the WeChat check it is the bare
        /// input; before SMS and verification requests it becomes _CODE plus the input, e.g. input
        /// "1234" gives "861234".
        /// </summary>
        private string _phoneNumber = string.Empty;
        /// <summary>
        /// One-shot callback: SubmitPhoneCode runs it after a successful verification and then sets
        /// it to null. When it is null, the password window opens instead.
        /// </summary>
        public Action OnVerificationSuccess;

        #region Inspector fields

        [Header("Enter phone")]
        [SerializeField] GameObject _enterPhoneContainer;
        [SerializeField] InputField _phoneInputField;
        [SerializeField] Button _continueButton;
        [SerializeField] Text _phoneNumberInfo;
        [SerializeField] LocalizedText _continueButtonText;
        
        [Header("Enter phone code")]
        [SerializeField] GameObject _enterCodeContainer;
        [SerializeField]InputField _phoneCodeInputField;
        [SerializeField] Button _resendPhoneCodeButton;
        [SerializeField] Button _submitPhoneCodeButton;
        [SerializeField] Text _resendPhoneCodeButtonText;

        #endregion

        /// <summary>
        /// Resend stays locked until less than one second remains before this time. Start sets it
        /// to timestamp 0, so no cooldown is pending at first.
        /// </summary>
        DateTime _resendButtonActivationTime;
        /// <summary>
        /// Server status from the phone check; 0 after a fresh OnEnable. CheckPhoneStatus handles 1
        /// to 4, and ShowPasswordWindow passes whether it equals 1.
        /// </summary>
        int _phoneCheckStatus;
        bool _passwordExists;
        /// <summary>
        /// Set when a code error should keep the user on the code screen. OnEnable reads it once
        /// and then resets it to false.
        /// </summary>
        bool _forceEnterCodeWindow;

        public LocalizedText ContinueButtonLocalization
        {
            get { return _continueButtonText; }
        }

        /// <summary>
        /// When true, a number that already exists and is verified (status 2) is rejected as in use
        /// instead of leading to a password window.
        /// </summary>
        public bool IsBinding { get; set; }

        public bool IsWeChat { get; set; }

        public string UnionID { get; set; }

        #region Monobehaviour

        /// <summary>
        /// Continue starts disabled and is enabled only by PhoneLengthValidator once the input
        /// reaches characterLimit.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            _continueButton.onClick.AddListener(ContinueButtonClick);
            _phoneInputField.text = string.Empty;
            _phoneInputField.onValueChanged.AddListener(PhoneLengthValidator);
            _phoneNumberInfo.text = _phoneInputField.text.Length + "/" + _phoneInputField.characterLimit;
            _continueButton.interactable = false;

            _resendPhoneCodeButton.onClick.AddListener(ResendPhoneCode);
            _submitPhoneCodeButton.onClick.AddListener(SubmitPhoneCode);
            _resendButtonActivationTime = Timestamp.TimestampToTime(0);
        }

        /// <summary>
        /// With _forceEnterCodeWindow set, the code screen shows and the countdown coroutine
        /// restarts, keeping the number, status and password flag. Otherwise the phone screen shows
        /// and the status and flag reset. The code input is cleared in both cases.
        /// </summary>
        public void OnEnable()
        {
            _enterPhoneContainer.SetActive(!_forceEnterCodeWindow);
            _enterCodeContainer.SetActive(_forceEnterCodeWindow);
            _phoneCodeInputField.text = string.Empty;
            if (_forceEnterCodeWindow)
            {
                StartCoroutine(UpdateResendCodeText());
            }
            else
            {
                _phoneCheckStatus = 0;
                _passwordExists = false;
            }
            _forceEnterCodeWindow = false;
        }
        
        /// <summary>
        /// Turns the blurred background's button and collider back on after SendSMSVerification
        /// turned them off for the code screen.
        /// </summary>
        public void OnDisable()
        {
            Scene.Instance.BluredBackground.GetComponent<Button>().enabled = true;
            Scene.Instance.BluredBackground.GetComponent<BoxCollider2D>().enabled = true;
        }

        #endregion

        /// <summary>
        /// Runs on each edit and updates the counter as "length/limit", e.g. "7/11". Input that
        /// starts with _CODE is wiped and a wrong-format prompt is shown; the method returns before
        /// the button state is touched.
        /// </summary>
        void PhoneLengthValidator(string val)
        {
            _phoneNumberInfo.text = _phoneInputField.text.Length + "/" + _phoneInputField.characterLimit;

            if (_phoneInputField.text.IndexOf(_CODE) == 0)
            {
                _phoneInputField.text = string.Empty;
                AnalyticsService.UserErrorEvent("Wrong phone format");
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "Promt"),
                    LocalizationManager.GetString("talkingPetsUI", "enter_phone_wrong_format_message"),
                    Dialog.WindowStyle.Blue,
                    Dialog.ButtonType.Ok,
                    ()=>
                    {
                        App.Instance.WindowManager.HideWindow(null);
                    });
                return;
            }

            // Exact equality: continue is enabled only when the length is exactly characterLimit.
            _continueButton.interactable = _phoneInputField.text.Length == _phoneInputField.characterLimit;
        }

        void ContinueButtonClick()
        {
            if (IsWeChat)
            {
                CheckPhoneExists();
            }
            else
            {
                CheckPhoneStatus();
            }
        }

        private void CheckPhoneExists()
        {
            // If UnionID is empty, the method logs and returns before the spinner is shown, so
            // nothing on screen changes.
            if (string.IsNullOrEmpty(UnionID))
            {
                Debug.LogError("UnionID not specified");
                return;
            }
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            _phoneNumber = _phoneInputField.text;

            CheckWeChatPhoneExistsReceiver existsReceiver = new CheckWeChatPhoneExistsReceiver(_phoneNumber, UnionID);
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> {existsReceiver},
                DataLoadingType.Request,
                (isSuccess) =>
                {
                    var receiverResponse = existsReceiver.Response;
                    // A failed load and an existing number both stop here. Because !isSuccess is
                    // checked first, the response's exists flag is read only after a successful
                    // load. The "in use" text appears only when the request succeeded.
                    if (!isSuccess || receiverResponse.exists)
                    {
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        _phoneInputField.text = string.Empty;
                        ShowErrorMessageDialog(isSuccess ? "wnd_continue_with_security_phone_in_use" : "error");
                    }
                    else
                    {
                        // The prefix is added only after the existence check, which was sent the
                        // bare input.
                        _phoneNumber = _CODE + _phoneNumber;
                        SendSMSVerification();
                    }
                }));
        }

        void CheckPhoneStatus()
        {
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            _phoneNumber = _CODE + _phoneInputField.text;
            // When AuthSettings.IsUserReady, the status check is skipped and the SMS is sent right
            // away.
            if (AppSettings.Instance.AuthSettings.IsUserReady)
            {
                SendSMSVerification();
            }
            else
            {
                PhoneCheckReceiver checkReceiver = new PhoneCheckReceiver(_phoneNumber);

                AnalyticsService.PhoneCheckEvent(
                    eventStartData: new AnalyticsService.RequestResultTemplate(
                        eventResultStatus: null,
                        eventResultErrorCode: "URL:",
                        eventResultErrorDescription: checkReceiver.Request.FullRequestUrl));

                CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { checkReceiver },
                DataLoadingType.RequestAppSettings, 
                (isSuccess) =>
                {
                    if (isSuccess)
                    {
                        _phoneCheckStatus = checkReceiver.Response.Status;
                        _passwordExists = checkReceiver.Response.PasswordExists;

                        AnalyticsService.RequestResultTemplate eventData = new AnalyticsService.RequestResultTemplate(eventResultStatus: true);

                        Dictionary<string, object> eventParams = new Dictionary<string, object>();
                        eventParams.Add("Phone", _phoneNumber);
                        eventParams.Add("Status", _phoneCheckStatus);
                        eventParams.Add("Password Exists", _passwordExists);

                        AnalyticsService.PhoneCheckEvent(eventStartData: eventData, eventExtraParams: eventParams);

                        // Statuses 1 and 3 send an SMS. Status 2 depends on IsBinding and
                        // _passwordExists, status 4 shows a several-accounts prompt, and any other
                        // status is logged as unknown. On SMS paths the spinner stays up until
                        // SendSMSVerification's callback hides it.
                        switch (_phoneCheckStatus)
                        {
                            case 1:
                                Debug.Log("Phone does not exist");
                                SendSMSVerification();
                                break;
                            case 2:
                                Debug.Log("Phone exists and verified");
                                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                                if (IsBinding)
                                {
                                    _phoneInputField.text = string.Empty;
                                    ShowErrorMessageDialog("wnd_continue_with_security_phone_in_use");
                                }
                                else
                                {
                                    if (_passwordExists)
                                    {
                                        ShowPasswordWindow();
                                    }
                                    else
                                    {
                                        SendSMSVerification();
                                    }    
                                }
                                break;
                            case 3:
                                Debug.Log("Phone exists and not verified, single");
                                SendSMSVerification();
                                break;
                            case 4:
                                Debug.Log("Phone exists and not verified, multiple");
                                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "Promt"),
                                    LocalizationManager.GetString("talkingPetsUI", "enter_phone_severl_acc_message"),
                                    Dialog.WindowStyle.Blue,
                                    Dialog.ButtonType.Ok,
                                    () =>
                                    {
                                        // OK on the several-accounts prompt calls
                                        // RemoveLastWindowsInStack(1) before HideWindow(null).
                                        App.Instance.WindowManager.RemoveLastWindowsInStack(1);
                                        App.Instance.WindowManager.HideWindow(null);
                                    });
                                break;
                            default:
                                Debug.LogError("Unhandled status result from PhoneCheckRequest");
                                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                                // The default case reuses eventData and eventParams to send a
                                // second, failed event with code "0" and only the phone as a
                                // parameter.
                                eventData = new AnalyticsService.RequestResultTemplate(eventResultStatus: false,
                                    eventResultErrorCode: "0", eventResultErrorDescription: "Unknown status");
                                eventParams = new Dictionary<string, object>();
                                eventParams.Add("Phone", _phoneNumber);
                                AnalyticsService.PhoneCheckEvent(eventStartData: eventData, eventExtraParams: eventParams);
                                break;
                        }
                    }
                    else
                    {
                        AnalyticsService.ServerErrorEvent(checkReceiver.Request.FullRequestUrl);
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        ShowErrorMessageDialog("error");
                    }
                }));
            }
        }

        /// <summary>
        /// Expects _phoneNumber to already carry the prefix and the spinner to be showing; its
        /// callback hides the spinner before any branch runs.
        /// </summary>
        void SendSMSVerification()
        {
            SMSVerificationSendReceiver smsSendReceiver = new SMSVerificationSendReceiver(_phoneNumber);
            AnalyticsService.SMSSendEvent(
                new AnalyticsService.RequestResultTemplate(eventResultStatus: null,
                        eventResultErrorCode: "URL:",
                        eventResultErrorDescription: smsSendReceiver.Request.FullRequestUrl));
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsSendReceiver },
                DataLoadingType.RequestAppSettings,
                (isSuccess) =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (isSuccess)
                    {
                        if (smsSendReceiver.Response.Result == "Success")
                        {
                            AnalyticsService.SMSSendEvent(new AnalyticsService.RequestResultTemplate(eventResultStatus: true));

                            // The blurred background's button and collider stay off while the code
                            // screen is up; OnDisable turns them back on.
                            Scene.Instance.BluredBackground.GetComponent<Button>().enabled = false;
                            Scene.Instance.BluredBackground.GetComponent<BoxCollider2D>().enabled = false;

                            // 121 seconds, so the countdown's first frame shows about 120: dt is
                            // roughly 120.99, and the int cast gives 120.
                            _resendButtonActivationTime = DateTime.Now.AddSeconds(121);
                            StartCoroutine(UpdateResendCodeText());

                            _enterPhoneContainer.SetActive(false);
                            _enterCodeContainer.SetActive(true);
                            _phoneCodeInputField.text = string.Empty;
                        }
                        else
                        {
                            AnalyticsService.SMSSendEvent(new AnalyticsService.RequestResultTemplate(eventResultStatus: false, eventResultErrorCode: smsSendReceiver.Response.ErrorCode.ToString(), eventResultErrorDescription: smsSendReceiver.Response.ErrorDescription));
                            // Codes 3 and 5 share one message, as do 6 and 7. Any code not listed
                            // shows the generic error.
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
        /// Reuses the stored _phoneNumber and sends no analytics. On success it only moves the
        /// cooldown time, which the running countdown coroutine picks up on its next frame.
        /// </summary>
        void ResendPhoneCode()
        {
            App.Instance.WindowManager.CurrentLoadingSpin.Show();

            SMSVerificationSendReceiver smsSendReceiver = new SMSVerificationSendReceiver(_phoneNumber);
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsSendReceiver },
                DataLoadingType.RequestAppSettings,
                (isSuccess) =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (isSuccess && smsSendReceiver.Response.Result == "Success")
                    {
                        _resendButtonActivationTime = DateTime.Now.AddSeconds(121);
                    }
                    else
                    {
                        ShowErrorMessageDialog("error");
                    }
                }));
        }

        void SubmitPhoneCode()
        {
            // Codes shorter than 4 characters are rejected without a request, and the code screen
            // is flagged to return on the next enable.
            if (_phoneCodeInputField.text.Length < 4)
            {
                _forceEnterCodeWindow = true;
                AnalyticsService.UserErrorEvent("Phone code length < 4");
                ShowErrorMessageDialog("register_verification_wnd_code_confirmation_wrong_code");

                return;
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Show();

            // Sends the current AuthSettings.UserID along with the prefixed number and the typed
            // code.
            SMSVerificationVerifyReceiver smsVerifyReceiver = new SMSVerificationVerifyReceiver(_phoneNumber, _phoneCodeInputField.text, AppSettings.Instance.AuthSettings.UserID);
            AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(eventResultStatus: null, 
                eventResultErrorCode: "URL:",
                eventResultErrorDescription: smsVerifyReceiver.Request.FullRequestUrl));
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { smsVerifyReceiver },
                DataLoadingType.RequestAppSettings,
                (isSuccess) =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (isSuccess)
                    {
                        if (smsVerifyReceiver.Response.Result == "Success")
                        {
                            AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(eventResultStatus: true));
                            // Stores PhoneVerified = 1 and the prefixed number in the profile
                            // before any follow-up runs.
                            AppSettings.Instance.UserProfile.PhoneVerified = 1;
                            AppSettings.Instance.UserProfile.Phone = _phoneNumber;

                            if (OnVerificationSuccess != null)
                            {
                                OnVerificationSuccess();
                                OnVerificationSuccess = null;
                            }
                            else
                            {
                                ShowPasswordWindow();
                            }
                        }
                        else
                        {
                            AnalyticsService.SMSVerifyEvent(new AnalyticsService.RequestResultTemplate(eventResultStatus: false, eventResultErrorCode: smsVerifyReceiver.Response.ErrorCode.ToString(), eventResultErrorDescription: smsVerifyReceiver.Response.ErrorDescription));
                            // Codes 2 and 6 count as a wrong code and keep the code screen. Code 3
                            // has its own message, and any other code shows the unknown-error
                            // text.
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

        /// <summary>
        /// Loops once per frame with no exit of its own. For example, dt 45.7 shows the text plus "
        /// 45" and locks the button; once dt is 1 or less, only the base text shows and the button
        /// unlocks. The interactable checks change the button only when its state differs.
        /// </summary>
        IEnumerator UpdateResendCodeText()
        {
            while (true)
            {
                var baseString = LocalizationManager.GetString("talkingPetsUI", "register_verification_wnd_code_confirmation_resend"); 
                var dt = (_resendButtonActivationTime - DateTime.Now).TotalSeconds;
                // With a threshold of 1, the count never shows 0: it goes to 1, then switches to
                // the plain text.
                if (dt > 1)
                {
                    _resendPhoneCodeButtonText.text = baseString + " " + (int) dt;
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
        /// Hides the current window first; its callback then opens the enter-password window if
        /// _passwordExists, otherwise the create-password window. EnterPasswordWindow.Init gets the
        /// default viaPhone, and CreatePasswordWindow learns whether the status was 1.
        /// </summary>
        private void ShowPasswordWindow()
        {
            App.Instance.WindowManager.HideWindow(
                    () =>
                    {
                        var wnd =
                            (_passwordExists)
                                ? App.Instance.WindowManager.ShowWindow(
                                    App.Instance.WindowManager
                                        .WindowEnterPassword, false)
                                : App.Instance.WindowManager.ShowWindow(
                                    App.Instance.WindowManager
                                        .WindowCreatePassword, false);

                        if (_passwordExists)
                        {
                            (wnd as EnterPasswordWindow).Init(_phoneNumber);
                        }
                        else
                        {
                            (wnd as CreatePasswordWindow).InitForPhone(_phoneNumber, _phoneCheckStatus == 1);
                        }
                    });
        }

        /// <summary>
        /// A red dialog titled with the localized "error" key; OK calls HideWindow(null).
        /// </summary>
        private void ShowErrorMessageDialog(string message)
        {
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                LocalizationManager.GetString("talkingPetsUI", message),
                Dialog.WindowStyle.Red,
                Dialog.ButtonType.Ok,
                () =>
                {
                    App.Instance.WindowManager.HideWindow(null);
                });
        }

    }
}
