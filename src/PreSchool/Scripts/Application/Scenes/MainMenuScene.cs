using System.Collections;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    /// <summary>The main menu: loads the app's data behind the loading screen, then offers the map and the sign-in window (the profile for a signed-in user).</summary>
    public class MainMenuScene : Scene
    {
        public const string OPEN_LOGIN_WINDOW = "open_login_window";
        public const string NOT_EXIST_MICROPHONE = "not_exist_microphone";
        public const string MULTI_LOGIN_ERROR = "multi_login_error";

        [SerializeField] private Button _playButton;
        [SerializeField] private Button _loginButton;
        [SerializeField] private Text _userName;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private SettingsWindow _settingsWindow;
        [SerializeField] private UserInformationWindow _userInformationWindow;

        private WindowManager Windows
        {
            get { return UnitySingleton<App>.Instance.WindowManager; }
        }

        public override void DidLoad(NavigationContext context)
        {
            base.DidLoad(context);
            _playButton.onClick.AddListener(() => NavigationService.Navigate("map"));
            _loginButton.onClick.AddListener(() => Windows.ShowWindow(AppSettings.Instance.AuthSettings.IsUserReady && !AppSettings.Instance.AuthSettings.IsAnonUser ? _userInformationWindow : (AnimatedWindow)Windows.WindowLogin));
            _settingsButton.onClick.AddListener(() => Windows.ShowWindow(_settingsWindow));
            StartCoroutine(Load(context.Params as string));
        }

        private IEnumerator Load(string param)
        {
            Windows.CurrentLoadingScreen.Show();
            yield return StartCoroutine(AppDataProvider.LoadScene(this, param));
            Windows.CurrentLoadingScreen.Hide();
            AssignUserName();

            if (param == OPEN_LOGIN_WINDOW)
            {
                Windows.ShowWindow(Windows.WindowLogin);
            }
            else if (param == NOT_EXIST_MICROPHONE || param == MULTI_LOGIN_ERROR)
            {
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", param), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => Windows.HideWindow());
            }
        }

        /// <summary>After a sign-in: the user's data is loaded, the windows close.</summary>
        public void OnSignInSuccess()
        {
            StartCoroutine(ReloadUser(false));
        }

        /// <summary>After a sign-up: as a sign-in, then the new user's information window.</summary>
        public void OnSignUpSuccess()
        {
            StartCoroutine(ReloadUser(true));
        }

        private IEnumerator ReloadUser(bool newUser)
        {
            yield return StartCoroutine(AppDataProvider.LoadScene(this));
            Windows.CurrentLoadingSpin.Hide();
            Windows.ClearWindowStack();
            AssignUserName();
            if (newUser)
                UserInformationDialogue.ShowNicknameEdit();
        }

        public void AssignUserName()
        {
            AppSettings.UserProfileSettings profile = AppSettings.Instance.UserProfile;
            _userName.text = string.IsNullOrEmpty(profile.NickName) ? profile.UserName : profile.NickName;
        }
    }
}
