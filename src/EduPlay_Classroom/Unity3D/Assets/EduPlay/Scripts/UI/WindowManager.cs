using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    /// <summary>The app's windows and loading indicators (prefab "WindowManager"): a stack of shown windows, the hardware-back block.</summary>
    public class WindowManager : MonoBehaviour
    {
        [SerializeField] private LoadingScreenNew _loadingScreen;
        [SerializeField] private LoadingSpin _loadingSpin;

        public Dialog WindowDialog;
        public UpdateDialog WindowUpdate;
        public LoginTypeSelectorWindow WindowLogin;
        public EnterUsernameWindow WindowEnterLogin;
        public EnterPhoneWindow WindowEnterPhone;
        public EnterEmailWindow WindowEnterEmail;
        public EnterPasswordWindow WindowEnterPassword;
        public CreatePasswordWindow WindowCreatePassword;
        public CreateUsernameWindow WindowCreateUsername;
        public ForgotPassWindow WindowForgotPassword;
        public InputLicenseWidget WindowEnterLicenseCode;
        public AnimatedWindow WindowLicenseKeyRequest;
        public ActivateSinglePackageWidget WindowActivateSinglePackage;
        public ActivateSeveralPackagesWidget WindowActivateSeveralPackage;
        public AnimatedWindow WindowSessionBlocked;
        public UserInformationDialogue WindowUserInfoDialog;
        public DashboardClassSelector WindowClassSelector;
        public PackageSelector WindowPackageSelector;
        public DateSelector WindowDateSelector;
        public DashboardASRDifficultySelector WindowASRDifficultySelector;
        public ChangeBirthdayWindow ChangeBirthdayWindow;
        public PrivacyPolicyWindow PrivacyPolicyWindow;
        public BestResults.WinScreen WinScreen;

        private readonly List<AnimatedWindow> _stack = new List<AnimatedWindow>();

        public static WindowManager CreateInstance()
        {
            WindowManager manager = Instantiate(Resources.Load<GameObject>("WindowManager")).GetComponent<WindowManager>();
            DontDestroyOnLoad(manager.gameObject);
            return manager;
        }

        public LoadingScreenNew CurrentLoadingScreen
        {
            get { return _loadingScreen; }
        }

        public LoadingSpin CurrentLoadingSpin
        {
            get { return _loadingSpin; }
        }

        public AnimatedWindow LastWindowInStack
        {
            get { return _stack.Count == 0 ? null : _stack[_stack.Count - 1]; }
        }

        public bool HardwareBackBlocked { get; private set; }

        public void SetHardwareBackBlocked(bool blocked)
        {
            HardwareBackBlocked = blocked;
        }

        /// <summary>Shows the window on top of the stack; hidePrevious hides the window under it first.</summary>
        public AnimatedWindow ShowWindow(AnimatedWindow window, bool hidePrevious = false)
        {
            AnimatedWindow previous = LastWindowInStack;
            _stack.Add(window);
            if (hidePrevious && previous != null)
                previous.Hide(window.Show);
            else
                window.Show();
            return window;
        }

        /// <summary>Hides the top window; showPrevious shows the window under it again if it was hidden.</summary>
        public void HideWindow(Action onHidden = null, bool showPrevious = true)
        {
            AnimatedWindow window = LastWindowInStack;
            if (window == null)
                return;
            _stack.RemoveAt(_stack.Count - 1);
            AnimatedWindow previous = LastWindowInStack;
            window.Hide(() =>
            {
                if (showPrevious && previous != null && !previous.gameObject.activeSelf)
                    previous.Show();
                if (onHidden != null)
                    onHidden();
            });
        }

        /// <summary>Drops up to count windows under the top one, so that they do not come back.</summary>
        public void RemoveLastWindowsInStack(int count)
        {
            for (int i = 0; i < count && _stack.Count > 1; i++)
            {
                AnimatedWindow window = _stack[_stack.Count - 2];
                _stack.RemoveAt(_stack.Count - 2);
                window.gameObject.SetActive(false);
            }
        }

        public void ClearWindowStack()
        {
            foreach (AnimatedWindow window in _stack)
                window.gameObject.SetActive(false);
            _stack.Clear();
        }
    }
}
