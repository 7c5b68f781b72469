/*
 * Runs the WeChat sign-in chain once the WeChat controller reports an auth result. The token is
 * checked on the server, and the returned open, union and nickname values are kept in static
 * fields that every later step reads. A user-exists check then routes the flow. Known users with a
 * verified phone go straight to the social login. Anyone else is sent through the enter-phone
 * window before the same login call. Each server step runs as a coroutine from
 * AppDataProvider.Load, and its callback starts the next step, so the steps always run in this
 * order.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Network;
using Dramevio.WeChat;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    public static class WeChatLoginController
    {
        /// <summary>
        /// Filled from the token check response and reused by every later request in the chain. The
        /// values stay empty until a token check succeeds.
        /// </summary>
        private static string _openID = string.Empty;

        private static string _unionID = string.Empty;

        private static string _nickname = string.Empty;

        /// <summary>
        /// Cached delegate instance, so DeInit removes exactly the handler that Init added.
        /// </summary>
        private static Action<int, string> _onWeChatAuthenticate;

        /// <summary>
        /// Subscribes the handler to the app's WeChat controller. Calling Init twice without DeInit
        /// adds the handler twice.
        /// </summary>
        public static void Init()
        {
            var controller = UnitySingleton<App>.Instance.WeChatController;

            if (_onWeChatAuthenticate == null)
            {
                _onWeChatAuthenticate = OnWeChatAuthenticate;
            }
            controller.OnAuthenticate += _onWeChatAuthenticate;
        }

        /// <summary>
        /// Builds the cached delegate if needed, so unsubscribing works even when Init never ran.
        /// </summary>
        public static void DeInit()
        {
            var controller = UnitySingleton<App>.Instance.WeChatController;

            if (_onWeChatAuthenticate == null)
            {
                _onWeChatAuthenticate = OnWeChatAuthenticate;
            }
            controller.OnAuthenticate -= _onWeChatAuthenticate;
        }

        /// <summary>
        /// Entry point for the WeChat auth callback. A zero response code with a non-empty token
        /// starts the server token check. Any other result shows an error dialog at once.
        /// </summary>
        private static void OnWeChatAuthenticate(int respCode, string token)
        {
            Debug.Log(respCode + " " + token);
            // Created before the branch because the failure path reads its request URL for the
            // server-error analytics event.
            var wechatAuthReceiver = new WeChatAuthReceiver(token);

            if(respCode == 0 && !string.IsNullOrEmpty(token))
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
                // Logs the attempt with a null result; the success or failure event is sent again
                // with a result once the load finishes.
                AnalyticsService.WeChatAutoLogonEvent(null, token);
                var list = new List<Common.DataManagment.IReceiver> { wechatAuthReceiver };
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(list, Common.DataManagment.DataLoadingType.Dynamic, isSuccess =>
                {
                    Debug.Log("errcode: " + (wechatAuthReceiver.Responce != null ? wechatAuthReceiver.Responce.ErrCode.ToString() : "null"));
                    var result = wechatAuthReceiver.Responce;
                    // Success needs both a response and an error code of zero. The identity fields
                    // are stored before CheckUserExists, because every following request is built
                    // from them.
                    if (result != null && result.ErrCode == 0)
                    {
                        AnalyticsService.WeChatAutoLogonEvent(new AnalyticsService.RequestResultTemplate(true), token);
                        _openID = result.OpenID;
                        _unionID = result.UnionID;
                        _nickname = result.NickName;
                        CheckUserExists();
                    }
                    else
                    {
                        // On failure the spinner is hidden here, since no later step will hide it.
                        // The error code goes to analytics when a response exists, and null
                        // otherwise.
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        AnalyticsService.WeChatAutoLogonEvent(new AnalyticsService.RequestResultTemplate(false, result != null ? result.ErrCode.ToString() : null), token);
                        Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                                Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                                {
                                    UnitySingleton<App>.Instance.WindowManager.HideWindow();
                                });
                    }
                }));
            }
            else
            {
                AnalyticsService.ServerErrorEvent(wechatAuthReceiver.Request.FullRequestUrl);
                // The dialog text depends on reachability: the generic error when the network is
                // reachable, otherwise the connection-required message.
                var text = LocalizationManager.GetString("talkingPetsUI", (AppSettings.NetworkReachable == true) ?
                                "error" : "network_error_wnd_connection_required_message");

                Dialog.ShowMessageDialog(text, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok,
                    () =>
                    {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow();
                    });
            }
        }

        /// <summary>
        /// Asks the server whether a user exists for the stored union and open IDs. Existing users
        /// go on to the phone check, and new users go to phone entry.
        /// </summary>
        private static void CheckUserExists()
        {
            var checkUserExistsReceiver = new CheckWeChatUserExistsReceiver(_unionID, _openID);
            var list = new List<Common.DataManagment.IReceiver> { checkUserExistsReceiver };
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(list, Common.DataManagment.DataLoadingType.Static, isSuccess =>
            {
                var result = checkUserExistsReceiver.Response;
                if (result.exists)
                {
                    CheckPhoneVerified();
                }
                else
                {
                    CheckPhoneExists();
                }
            }));
        }

        /// <summary>
        /// Fetches the phone stored for the WeChat user. Error code 0 logs in with that phone, and
        /// 1 falls back to phone entry. Any other code only logs an error, which leaves the flow
        /// stopped.
        /// </summary>
        private static void CheckPhoneVerified()
        {
            var getWeChatUserPhoneReceiver = new GetWeChatUserPhoneReceiver(_unionID, _openID);
            var list = new List<Common.DataManagment.IReceiver> { getWeChatUserPhoneReceiver };
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(list, Common.DataManagment.DataLoadingType.Static, isSuccess =>
            {
                var result = getWeChatUserPhoneReceiver.Response;

                if (result.ErrorCode == 0)
                {
                    var phone = result.phone;
                    // A phone starting with "380" has its first character replaced by "86". For
                    // example, "380501" becomes "86" + "80501", giving "8680501".
                    if (phone.StartsWith("380"))
                    {
                        phone = "86" + phone.Substring(1);
                    }
                    DoWeChatLogin(phone);
                }
                else if (result.ErrorCode == 1)
                {
                    CheckPhoneExists();
                }
                else
                {
                    Debug.LogError("GetWeChatUserPhoneRequest -> Unsupported Error Code");
                }
            }));
        }

        private static Action _onClickCheckPhoneExists;
        /// <summary>
        /// Hides the spinner and hands the cached open-enter-phone action to HideWindow, so the
        /// current window closes while that action is passed along.
        /// </summary>
        private static void CheckPhoneExists()
        {
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
            if (_onClickCheckPhoneExists == null)
            {
                _onClickCheckPhoneExists = () =>
                {
                    // The window is set for WeChat binding with the stored union ID. After
                    // verification succeeds, it logs in with the phone now held in the user
                    // profile.
                    var wnd = UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                        UnitySingleton<App>.Instance.WindowManager.WindowEnterPhone) as EnterPhoneWindow;
                    wnd.IsBinding = true;
                    wnd.IsWeChat = true;
                    wnd.UnionID = _unionID;
                    wnd.ContinueButtonLocalization.SetLocalizationId(
                        "talkingPetsUI",
                        "register_verification_wnd_precaution_phone");
                    wnd.OnVerificationSuccess = () =>
                    {
                        DoWeChatLogin(AppSettings.Instance.UserProfile.Phone);
                        UnitySingleton<App>.Instance.WindowManager.HideWindow();
                    };
                };
            }
            var action = _onClickCheckPhoneExists;
            UnitySingleton<App>.Instance.WindowManager.HideWindow(action);
        }

        /// <summary>
        /// Sends the social login with the stored WeChat identity and an optional phone. On success
        /// it copies the returned account data into AuthSettings and UserProfile. On failure it
        /// reports the request URL and shows an error dialog.
        /// </summary>
        private static void DoWeChatLogin(string phone = null)
        {
            var loginReceiver = new SocialLoginReceiver(_openID, _unionID, _nickname, phone);
            AnalyticsService.LoginEvent(AppSettings.AuthorizationSettings.LoginSources.WeChat, _unionID);

            var list = new List<Common.DataManagment.IReceiver> { loginReceiver };
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(list, Common.DataManagment.DataLoadingType.Static, isSuccess =>
            {
                var result = loginReceiver.Responce;
                // Only the exact string "Success" in Result counts as a successful login.
                if (result != null && result.Result == "Success")
                {
                    Debug.Log("DoSocialLogin Success");
                    AnalyticsService.LoginEvent(AppSettings.AuthorizationSettings.LoginSources.WeChat, _unionID, new AnalyticsService.RequestResultTemplate(true));

                    AppSettings.Instance.AuthSettings.UserID = result.UserId;
                    AppSettings.Instance.AuthSettings.Username = result.UserName;
                    AppSettings.Instance.AuthSettings.SigninID = result.SigninId;

                    AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.WeChat;

                    AppSettings.Instance.UserProfile.UserName = result.UserName;
                    AppSettings.Instance.UserProfile.NickName = result.NickName;
                    AppSettings.Instance.UserProfile.Email = result.Email;
                    AppSettings.Instance.UserProfile.EmailVerified = result.EmailVerified;
                    AppSettings.Instance.UserProfile.PhoneVerified = result.PhoneVerified;
                    AppSettings.Instance.UserProfile.VerificationRequired = result.VerificationRequired;

                    // Clears the map's user-specific data, both blockers and unlockable rewards
                    // after the new identity is stored, so that nothing from the earlier state
                    // remains.
                    UnitySingleton<App>.Instance.MapModel.ClearUserSpecificData();
                    Blocker.SessionBlocker.Instance.Clear();
                    Blocker.ProgressBlocker.Instance.Clear();
                    UnlockableRewards.Instance.Clear();

                    // In the main menu, the scene's OnSignInSuccess takes over and the spinner is
                    // left as it is. In any other scene the spinner is hidden here.
                    if (Scene.Instance is MainMenuScene)
                    {
                        Debug.Log("DoSocialLogin from MainMenu Scene");
                        (Scene.Instance as MainMenuScene).OnSignInSuccess();
                    }
                    else
                    {
                        Debug.Log("DoSocialLogin not from MainMenu Scene");
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    }
                }
                else
                {
                    Debug.Log("DoSocialLogin failed");
                    AnalyticsService.ServerErrorEvent(loginReceiver.Request.FullRequestUrl);

                    var text = LocalizationManager.GetString("talkingPetsUI", (AppSettings.NetworkReachable == true) ?
                        "error" : "network_error_wnd_connection_required_message");

                    Dialog.ShowMessageDialog(text,
                        Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                        {
                            UnitySingleton<App>.Instance.WindowManager.HideWindow();
                        });

                    // The spinner is hidden on this failure path too, so it does not stay up
                    // behind the dialog.
                    UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                }
            }));
        }


    }
}
