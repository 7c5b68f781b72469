/*
 * Persistent application root that holds the shared managers and the server session data. Awake
 * starts analytics, keeps the object alive across scene loads, sets up HTTP and WeChat, and
 * switches debug tools on or off; it then applies app settings and loads cached common
 * localization. Most managers are created or looked up on first access through the properties and
 * cached in private fields, so they need no setup order. Update turns the platform back key into
 * an analytics event plus a call to the current scene's back handler.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio;
using DorneRen;
using Dramevio.Common.Caching;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.Core.Audio;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.UI;
using Dramevio.WeChat;
using UnityEngine;

/// <summary>
/// Unity adds these components alongside App, so the GetComponent lookups in the properties below
/// find them. FPS is not among them, which is why Awake checks whether it exists.
/// </summary>
[RequireComponent(typeof(AudioListener))]
[RequireComponent(typeof(AudioRecognitionManager))]
[RequireComponent(typeof(AudioManager))]
[RequireComponent(typeof(Dramevio.Core.Console))]
[RequireComponent(typeof(IAPManager))]
[RequireComponent(typeof(WeChatController))]
public class App : UnitySingleton<App>
{
    private Dramevio.Core.Console _console;
    private AudioManager _audioManager;

    private MapModel _mapModel;
    private AudioRecognitionManager _audioRecognitionManager;
    private WindowManager _windowManager;
    private ParticlesManager _particlesManager;
    private SoundPlayer _soundPlayer;
    private InputBlocker _inputBlocker;
    private WeChatController _weChatController;

    private SpidInfoResponse _spidInfo;
    private ServerInfoResponseData _serverInfoExtended;

    public InputBlocker InputBlocker
    {
        get { return _inputBlocker ?? (_inputBlocker = new InputBlocker()); }
    }
    
    public SpidInfoResponse SpidInfo
    {
        get { return _spidInfo; }
        // Setting a non-null value also points audio recognition at the server's qasarHost.
        // Setting null keeps the previous host.
        set
        {
            _spidInfo = value;
            if (_spidInfo != null)
            {
                AudioRecognitionManager.SetQasarHost(_spidInfo.serverInfo.qasarHost);
            }
        }
    }

    public ServerInfoResponseData ServerInfoExtended
    {
        get { return _serverInfoExtended; }
        set { _serverInfoExtended = value; }
    }

    public ServerInfoData ServerInfo
    {
        // Null until SpidInfo is assigned.
        get { return SpidInfo == null ? null : SpidInfo.serverInfo; }
    }

    public MapModel MapModel
    {
        get { return _mapModel; }
        set { _mapModel = value; }
    }

    public AudioRecognitionManager AudioRecognitionManager
    {
        get { return _audioRecognitionManager ?? (_audioRecognitionManager = GetComponent<AudioRecognitionManager>()); }
    }

    public WindowManager WindowManager
    {
        get { return _windowManager ?? (_windowManager = WindowManager.CreateInstance()); }
    }

    public ParticlesManager ParticlesManager
    {
        get { return _particlesManager ?? (_particlesManager = ParticlesManager.CreateInstance()); }
    }

    public Dramevio.Core.Console Console
    {
        get { return _console ?? (_console = GetComponent<Dramevio.Core.Console>()); }
    }

    public WeChatController WeChatController
    {
        get { return _weChatController ?? (_weChatController = GetComponent<WeChatController>()); }
    }

    public AudioManager AudioManager
    {
        get
        {
            if (_audioManager != null)
                return _audioManager;

            // Init runs only on the first access, so the music flag is read from user settings
            // once. Later changes to MusicEnabled are not applied by this getter.
            _audioManager = GetComponent<AudioManager>();
            _audioManager.Init(0.75f, true, 1f, AppSettings.Instance.UserSettings.MusicEnabled, 1f, 1f);
            return _audioManager;
        }
    }

    public SoundPlayer SoundPlayer
    {
        get { return _soundPlayer ?? (_soundPlayer = new SoundPlayer()); }
    }

    protected override void Awake()
    {
        AnalyticsService.Init();

        base.Awake();

        DontDestroyOnLoad(gameObject);
        gameObject.name = "App";

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        BestHTTP.HTTPManager.Setup();
        // The key passed in is chosen by AppConfig.WeChatAppKey from the Store and Debug flags.
        WeChatController.Init(AppConfig.Instance.WeChatAppKey);

        if (AppConfig.Instance.Debug) //disabled on release mode.
        {
            CheatsUi.Init();
            GlobalCheats.Register();

            // In debug mode a two-finger double tap toggles the console.
            EasyTouch.On_DoubleTap2Fingers += SwitchConsole;
        }
        else
        {
            Console.Hide();

            FPS fpsScript = GetComponent<FPS>();

            if (fpsScript)
            {
                fpsScript.enabled = false;
            }
        }

        InitAppSettings();
        LoadCommonLocalization();
    }

    private void SwitchConsole(Gesture gesture)
    {
        Console.Show(!Console.Visible);
    }

    /// <summary>
    /// Runs on every launch, so video quality is reset to High whatever was saved before.
    /// </summary>
    public void InitAppSettings()
    {
        //Video quality set here
        AppSettings.Instance.UserSettings.VideoQuality = AppSettings.VideoQualities.High;
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// Deletes the cache and every subdirectory of persistentDataPath recursively; files sitting
    /// directly in persistentDataPath are left in place. With clearUserSettings true, all
    /// PlayerPrefs are wiped first.
    /// </summary>
    public static void ClearCache(bool clearUserSettings = false)
    {
        if (clearUserSettings)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        Caching.ClearCache();

        string[] directories = System.IO.Directory.GetDirectories(Application.persistentDataPath);

        foreach (var directory in directories)
        {
            System.IO.Directory.Delete(directory, true);
        }
    }

    private static void LoadCommonLocalization()
    {
        List<string> commonDicts = AppSettings.Instance.PrecachedDictionaries.Where(d => d.IsCommon).Select(d => d.DictionaryId).ToList();

        foreach (LanguageCode language in AppSettings.Instance.SupportedLanguages)
        {
            // The indexer below needs the cache result to contain every common dictionary id;
            // otherwise it throws KeyNotFoundException.
            Dictionary<string, Dictionary<string, string>> loadedDicts = LocalizationCaching.LoadFromCache(commonDicts.ToArray(), language.ToString());

            foreach (string dictId in commonDicts)
            {
                LocalizationManager.Instance.UpdateDictionary(language.ToString(), dictId, loadedDicts[dictId], true);
            }
        }

        //If it is first launch - current dict will be empty.
        LocalizationManager.Instance.UpdateCurrentSet(AppSettings.Instance.UserSettings.Language.ToString(),
                                                      commonDicts,
                                                      false);
    }

    private void Update()
    {
        // Continues only on a frame where Escape was pressed or joystick button 6 was released.
        if (!Input.GetKeyDown(KeyCode.Escape) && !Input.GetKeyUp(KeyCode.JoystickButton6))
        {
            return;
        }

        AnalyticsService.SendEvent("SystemBackScreenID", new Dictionary<string, object>
        {
            { "Scene" , UnityEngine.SceneManagement.SceneManager.GetActiveScene().name }
        });
        Scene.Instance.OnBackButton();
    }
}
