/*
 * Shows a sign-in choice window with WeChat, phone-number and username buttons. The phone and
 * username buttons hide this window and open the matching window. WeChat starts an external
 * authentication, and its result is handled only while this window is subscribed, which is between
 * the show-finish and hide-finish handlers. A valid WeChat token is sent to the server, and the
 * reply feeds a second social-login request. On success that request overwrites the stored auth
 * settings and user profile, drops cached map, blocker and reward state, and hands control to the
 * main menu scene if it is the current scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.Localization;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Network;
using UnityEngine.Events;

namespace Dramevio.PreSchool.UI
{
    public class ContinueWithWindow : AnimatedWindow
    {
        [SerializeField]
        GameObject _panel;

        [SerializeField]
        Button _wechatButton;

        [SerializeField]
        Button _mobileNuberButton;

        [SerializeField]
        Button _usernameButton;

        public ContinueWithWindow() : base() { }

        public void Awake()
        {
            // The WeChat button is shown only when WeChat is detected as installed, and the panel
            // height follows the same check: 930 with the button and 660 without it, keeping the
            // current width.
            _wechatButton.gameObject.SetActive(UnitySingleton<App>.Instance.WeChatController.IsWeChatInstalled());
            _panel.transform.rectTransform().sizeDelta = new Vector2(_panel.transform.rectTransform().sizeDelta.x, UnitySingleton<App>.Instance.WeChatController.IsWeChatInstalled() ? 930 :660);


            // Listeners are added in Awake, which Unity runs once per object, so each button gets
            // exactly one listener from here.
            _wechatButton.onClick.AddListener(OnWeChatBtnClick);
            _mobileNuberButton.onClick.AddListener(OnMobileBtnClick);
            _usernameButton.onClick.AddListener(OnUsernameBtnClick);
        }

        public override void OnShowFinishHandler()
        {
            base.OnShowFinishHandler();

            // Subscribing after the show animation and unsubscribing after the hide animation
            // means WeChat results reach this window only while it is on screen.
            UnitySingleton<App>.Instance.WeChatController.OnAuthenticate += OnWeChatAuthenticate;
        }

        public override void OnHideFinishHandler()
        {
            base.OnHideFinishHandler();

            // This must pair with the subscription in OnShowFinishHandler. Without it, a later
            // WeChat authentication would still run this window's login flow, and repeated shows
            // would stack handlers.
            UnitySingleton<App>.Instance.WeChatController.OnAuthenticate -= OnWeChatAuthenticate;
        }

        private void OnMobileBtnClick()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            // The phone-entry window is opened from the callback given to HideWindow rather than
            // directly.
            UnitySingleton<App>.Instance.WindowManager.HideWindow(() =>
            {
                UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowEnterPhone);
            });
        }

        private void OnUsernameBtnClick()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            UnitySingleton<App>.Instance.WindowManager.HideWindow(() =>
            {
                UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowLogin);
            });
        }

        private void OnWeChatBtnClick()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            
            // Nothing is shown here. The outcome arrives later through OnAuthenticate and is
            // handled by OnWeChatAuthenticate.
            UnitySingleton<App>.Instance.WeChatController.Authenticate();
        }

        /// <summary>
        /// The callback is accepted only when respCode equals ERR_OK and the token is non-empty.
        /// Any other case shows an error dialog, which uses the connection-required text when the
        /// network is not reachable.
        /// </summary>
        void OnWeChatAuthenticate(int respCode, string token)
        {
            Debug.Log("respCode: " + respCode);
            if (respCode == (int)RespCode.ERR_OK && !string.IsNullOrEmpty(token))
            {
                // The spinner shown here stays up until the error branch below or DoWeChatLogin
                // hides it.
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

                WeChatAuthReceiver req = new WeChatAuthReceiver(token);
                // IgnoreErrorHandling leaves the outcome to this callback, which reads
                // req.Responce directly. A null response or an ErrCode other than ERR_OK leads to
                // the error dialog.
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>() { req }, DataLoadingType.IgnoreErrorHandling, (result) =>
                {
                    Debug.Log("errcode: " + (req.Responce != null ? req.Responce.ErrCode.ToString() : "null"));
                    WeChatAuthResponce resp = req.Responce;
                    if (resp != null && resp.ErrCode == (int)RespCode.ERR_OK)
                        DoWeChatLogin(resp.OpenID, resp.UnionID, resp.NickName);
                    else
                    {
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                            Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                        {
                            // Pressing OK closes the current window through HideWindow(null).
                            UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                        });
                    }
                }));
            }
            else
            {
                // No spinner was shown on this path, so none is hidden here.
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI",
                    AppSettings.NetworkReachable ? "error" : "network_error_wnd_connection_required_message"),
                    Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                });
            }
        }

        /// <summary>
        /// Exchanges the WeChat identifiers for an app account login. Unlike the token request, it
        /// uses the Default loading type.
        /// </summary>
        private void DoWeChatLogin(string openID, string unionID, string nickname)
        {
            var req = new SocialLoginReceiver(openID, unionID, nickname);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>() { req }, DataLoadingType.Default, result => 
            {
                LoginResponse resp = req.Responce;
                // Only the exact Result string "Success" counts. A null response or any other
                // Result takes the failure branch.
                if (resp != null && resp.Result == "Success")
                {
                    Debug.Log("DoSocialLogin Success");
                    AppSettings.Instance.AuthSettings.IsAnonUser = false;

                    AppSettings.Instance.AuthSettings.UserID = resp.UserId;
                    AppSettings.Instance.AuthSettings.Username = resp.UserName;

                    AppSettings.Instance.AuthSettings.SigninID = resp.SigninId;

                    AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.WeChat;

                    AppSettings.Instance.UserProfile.UserName = resp.UserName;
                    AppSettings.Instance.UserProfile.NickName = resp.NickName;
                    AppSettings.Instance.UserProfile.Email = resp.Email;
                    AppSettings.Instance.UserProfile.EmailVerified = resp.EmailVerified;
                    AppSettings.Instance.UserProfile.PhoneVerified = resp.PhoneVerified;
                    AppSettings.Instance.UserProfile.VerificationRequired = resp.VerificationRequired;

                    // The map model, session and progress blockers and unlockable rewards are
                    // reset after the account switch, so state loaded for the previous account is
                    // not reused.
                    UnitySingleton<App>.Instance.MapModel = null;
                    SessionBlocker.Instance.Clear();
                    ProgressBlocker.Instance.Clear();

                    UnlockableRewards.Instance.Clear();

                    Debug.Log("DoSocialLogin 1");
                    // When the main menu scene is current, OnSignInSuccess takes over and the
                    // spinner is left to it. Otherwise the spinner is hidden here.
                    if (Scene.Instance is MainMenuScene)
                    {
                        Debug.Log("DoSocialLogin 2");
                        (Scene.Instance as MainMenuScene).OnSignInSuccess();
                    }
                    else
                    {
                        Debug.Log("DoSocialLogin 3");
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    }
                }
                else
                {
                    Debug.Log("DoSocialLogin failed");
                    // The error dialog is queued first and the spinner is hidden after it.
                    // Pressing OK closes the current window.
                    Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                            Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                    {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                    });
                    UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                }
            }));
        }
    }
}
