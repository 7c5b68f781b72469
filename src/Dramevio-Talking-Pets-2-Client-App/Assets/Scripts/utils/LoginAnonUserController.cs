/*
 * Signs the device in as an anonymous user, using the device ID for both login credentials. When
 * the login failure carries error code 1, it registers an account with the same ID and an empty
 * email instead. Both success paths write the auth settings, reset the map model and the blocker
 * and reward caches, run the stored callback and then set SigningInDone. Login failures offer a
 * Retry that restarts the whole flow with the same callback. Registration failures offer only OK.
 */
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Network;
using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    public static class LoginAnonUserController
    {
        public const string ANON_NAME = "Anonymous";
        /// <summary>
        /// Set to false at the start of each attempt and to true only after a success path has run
        /// the callback.
        /// </summary>
        public static bool SigningInDone = false;
        /// <summary>
        /// Kept in a static field so the registration path and Retry can reach it. A second
        /// SignInAsAnonUser call replaces it, so only the latest callback runs.
        /// </summary>
        static System.Action _onSuccess;
        #region Signin as anon

        public static void SignInAsAnonUser(System.Action onSuccess)
        {
            SigningInDone = false;

            _onSuccess = onSuccess;
            // DeviceID fills both credential arguments, matching what RegisterAnonUser is given if
            // this login fails with code 1.
            LoginRequest req = new LoginRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.AuthSettings.DeviceID, AppSettings.Instance.AuthSettings.DeviceID);
            req.OnResponseSuccess += (sender, response) =>
            {
                // A successful transport still goes through a Result check. A reply without
                // "Success" is passed on to the failure handler.
                OnSignInAsAnonSuccess(sender, response);
            };
            req.OnResponseFailure += OnSignInAsAnonFailure;
            req.Execute();
        }

        /// <summary>
        /// Unlike OnRegisterAnonSuccess, this path does not hide the loading spinner.
        /// </summary>
        private static void OnSignInAsAnonSuccess(IAppDataRequest sender, object response)
        {
            LoginResponse respData = response as LoginResponse;

            if(respData  != null && respData.Result == "Success")
            {
                Debug.Log("user id: "+respData.UserId);
                AppSettings.Instance.AuthSettings.IsAnonUser = true;
                AppSettings.Instance.UserProfile.NickName = respData.NickName;
                AppSettings.Instance.AuthSettings.UserID = respData.UserId;
                AppSettings.Instance.AuthSettings.SigninID = respData.SigninId;
                AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.Dramevio;
                UnitySingleton<App>.Instance.MapModel = null;
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();

                UnlockableRewards.Instance.Clear();

                // The callback runs before SigningInDone becomes true, so code inside the callback
                // that reads the flag still sees false.
                _onSuccess?.Invoke();
                SigningInDone = true;
            }
            else
            {
                if (respData != null)
                {
                    Debug.Log("respData.Result = " + respData.Result);
                    Debug.Log("respData.ErrorDescription = " + respData.ErrorDescription);
                    Debug.Log("respData.ErrorCode = " + respData.ErrorCode);
                }
                // Routing here lets error code 1 from a non-success reply still trigger
                // registration.
                OnSignInAsAnonFailure(sender, response);
            }
        }

        /// <summary>
        /// Three outcomes are possible. A response that is not a LoginResponse gives a
        /// network-error dialog with Retry. Error code 1 starts registration. Any other code gives
        /// an error dialog with Retry.
        /// </summary>
        private static void OnSignInAsAnonFailure(object sender, object response)
        {
            
            LoginResponse respData = response as LoginResponse;
            if (respData != null)
            {
                // For codes other than 1, the code is appended directly to the localized error
                // title. For example, code 5 shows the error text followed by "5".
                if (respData.ErrorCode == 1)
                    RegisterAnonUser(AppSettings.Instance.AuthSettings.DeviceID, AppSettings.Instance.AuthSettings.DeviceID, string.Empty);
                else
                    Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error") + respData.ErrorCode,
                        LocalizationManager.GetString("talkingPetsUI", "check_connection_message"), Dialog.WindowStyle.Red, Dialog.ButtonType.Retry, () =>
                    {
                        // Retry closes the dialog window and restarts the full sign-in with the
                        // stored callback. Nothing caps how many retries can be made.
                        UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                        SignInAsAnonUser(_onSuccess);
                    });
            }
            else
            {
                // Also reached when the response is null, because the cast to LoginResponse gives
                // null.
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                    LocalizationManager.GetString("talkingPetsUI", "network_error"), Dialog.WindowStyle.Red, Dialog.ButtonType.Retry, () =>
                {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                    SignInAsAnonUser(_onSuccess);
                });
            }
        }
        #endregion

        #region Register anon user
        /// <summary>
        /// Sends a registration request with the app's SPID. The username is captured in the
        /// success lambda so it can become the nickname.
        /// </summary>
        private static void RegisterAnonUser(string username, string password, string email)
        {
            Debug.LogFormat("RegisterAnonUser: userName: {0}; email: {1}", username, email);
            RegisterJSPRequest req = new RegisterJSPRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID, username, password, email);
            req.OnResponseSuccess += (sender, response) =>
            {
                OnRegisterAnonSuccess(sender, response, username);
            };
            req.OnResponseFailure += OnRegisterAnonFailure;
            req.Execute();
        }

        private static void OnRegisterAnonSuccess(object sender, object response, string username)
        {
            RegisterJSPResponse respData = response as RegisterJSPResponse;
            // Only the exact Result "Success" is accepted. Anything else goes to
            // OnRegisterAnonFailure with the same response.
            if (respData.Result == "Success")
            {
                Debug.Log("OnRegisterSuccess == Success");

                AppSettings.Instance.AuthSettings.IsAnonUser = true;
                AppSettings.Instance.AuthSettings.UserID = respData.UserId;
                AppSettings.Instance.AuthSettings.SigninID = respData.SigninId;
                AppSettings.Instance.AuthSettings.LoginSource = AppSettings.AuthorizationSettings.LoginSources.Dramevio;
                // The only call in this class passes DeviceID as the username, so the nickname
                // becomes the device ID.
                AppSettings.Instance.UserProfile.NickName = username;
                UnitySingleton<App>.Instance.MapModel = null;
                SessionBlocker.Instance.Clear();
                ProgressBlocker.Instance.Clear();

                UnlockableRewards.Instance.Clear();

                // The spinner is hidden before the callback runs, and SigningInDone is set last,
                // as in the login success path.
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                _onSuccess?.Invoke();
                SigningInDone = true;
            }
            else
            {
                OnRegisterAnonFailure(sender, response);
            }
        }

        /// <summary>
        /// There is no retry on this path, and every dialog offers only OK. Error code 1 shows the
        /// username-exists message, other codes show the unknown-error message, and a response that
        /// is not a RegisterJSPResponse shows the check-connection message.
        /// </summary>
        private static void OnRegisterAnonFailure(object sender, object response)
        {
            
            RegisterJSPResponse respData = response as RegisterJSPResponse;
            if (respData != null)
            {
                Debug.Log("OnRegisterFailure. code: " + respData.ErrorCode);
                Debug.Log("result of ErrorDescription: " + respData.ErrorDescription);
                if(respData.ErrorCode == 1)
                    Dialog.ShowMessageDialog(
                    LocalizationManager.GetString("talkingPetsUI", "message"),
                    LocalizationManager.GetString("talkingPetsUI", "register_wnd_username_exists_error_message"),
                    Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                    {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                    });
                else
                    Dialog.ShowMessageDialog(
                    LocalizationManager.GetString("talkingPetsUI", "message"),
                    LocalizationManager.GetString("talkingPetsUI", "register_wnd_unknown_error_message"),
                    Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                    {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                    });
            }
            else
            {
                Debug.Log("OnRegisterFailure result is null.");
                Dialog.ShowMessageDialog(
                     LocalizationManager.GetString("talkingPetsUI", "error"),
                    LocalizationManager.GetString("talkingPetsUI", "check_connection_message"),
                    Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                    {
                        UnitySingleton<App>.Instance.WindowManager.HideWindow(null);
                    });
            }
            // Runs on every failure branch, after the dialog has been queued.
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }
        #endregion
    }
}
