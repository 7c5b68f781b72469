using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.Core
{
    /// <summary>The app's settings: build constants, the region (SPID), the signed-in user and the user's choices. Kept in PlayerPrefs, but for the password, which is kept for the run only.</summary>
    public class AppSettings
    {
        private static AppSettings _instance;

        public static AppSettings Instance
        {
            get { return _instance ?? (_instance = new AppSettings()); }
        }

        public static bool NetworkReachable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public readonly int APP_VERSION = 83;
        public readonly int API_VERSION = 2;
        public readonly int CLOUDAPP_VERSION = 6;
        public readonly string MEDIA_SUFIX = "/media/";
        public readonly string VIDEO_SUFIX = "/videos/";
        public readonly List<FeatureSettings> Features = new List<FeatureSettings> { new FeatureSettings { FeatureId = 1 } };
        public readonly List<DictionarySettings> PrecachedDictionaries = new List<DictionarySettings>
        {
            new DictionarySettings { DictionaryId = "talkingPetsUI", IsCommon = true },
            new DictionarySettings { DictionaryId = "talkingPets", IsCommon = true },
            new DictionarySettings { DictionaryId = "navigation", IsCommon = true },
            new DictionarySettings { DictionaryId = "packages" },
        };
        public readonly List<LanguageCode> SupportedLanguages = new List<LanguageCode> { LanguageCode.en_US, LanguageCode.zh_CN };
        public readonly ARSettings AR = new ARSettings();
        public readonly bool IsAndroidTV = false;

        public readonly AuthorizationSettings AuthSettings = new AuthorizationSettings();
        public readonly UserProfileSettings UserProfile = new UserProfileSettings();
        public readonly UserSettingsData UserSettings = new UserSettingsData();

        public string SPID { get { return Get<string>("SPID"); } set { Set("SPID", value); } }
        public Regions Region { get { return Get("Region", Regions.Other); } set { Set("Region", value); } }

        public ScreenAspects ScreenAspect
        {
            get
            {
                float aspect = (float)Screen.width / Screen.height;
                return aspect < 1.5f ? ScreenAspects.Narrow : aspect < 1.9f ? ScreenAspects.Wide : ScreenAspects.ExtraWide;
            }
        }

        public void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>Forgets the signed-in user and the user's profile.</summary>
        public void Clear()
        {
            foreach (var property in typeof(AuthorizationSettings).GetProperties())
                PlayerPrefs.DeleteKey(_PREFIX + "Auth." + property.Name);
            foreach (var property in typeof(UserProfileSettings).GetProperties())
                PlayerPrefs.DeleteKey(_PREFIX + "Profile." + property.Name);
            AuthSettings.Password = null;
            Save();
        }

        private const string _PREFIX = "AppSettings.";

        private static T Get<T>(string key, T defaultValue = default(T))
        {
            return PlayerPrefs.HasKey(_PREFIX + key) ? JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(_PREFIX + key)) : defaultValue;
        }

        private static void Set<T>(string key, T value)
        {
            PlayerPrefs.SetString(_PREFIX + key, JsonConvert.SerializeObject(value));
        }

        public class AuthorizationSettings
        {
            public enum LoginSources { Dramevio, Username, Email, Phone, ViaPhone, WeChat }

            public string UserID { get { return Get<string>("Auth.UserID"); } set { Set("Auth.UserID", value); } }
            public string Username { get { return Get<string>("Auth.Username"); } set { Set("Auth.Username", value); } }
            public string DeviceID { get { return Get("Auth.DeviceID", SystemInfo.deviceUniqueIdentifier); } set { Set("Auth.DeviceID", value); } }
            public string SigninID { get { return Get<string>("Auth.SigninID"); } set { Set("Auth.SigninID", value); } }
            public string Password { get; set; }
            public bool IsAnonUser { get { return Get<bool>("Auth.IsAnonUser"); } set { Set("Auth.IsAnonUser", value); } }
            public LoginSources LoginSource { get { return Get<LoginSources>("Auth.LoginSource"); } set { Set("Auth.LoginSource", value); } }

            public bool IsUserReady
            {
                get { return !string.IsNullOrEmpty(UserID); }
            }
        }

        public class UserProfileSettings
        {
            public class StudyClass
            {
                public string id;
                public string name;
            }

            public string UserName { get { return Get<string>("Profile.UserName"); } set { Set("Profile.UserName", value); } }
            public string NickName { get { return Get<string>("Profile.NickName"); } set { Set("Profile.NickName", value); } }
            public string Email { get { return Get<string>("Profile.Email"); } set { Set("Profile.Email", value); } }
            public int EmailVerified { get { return Get<int>("Profile.EmailVerified"); } set { Set("Profile.EmailVerified", value); } }
            public string Phone { get { return Get<string>("Profile.Phone"); } set { Set("Profile.Phone", value); } }
            public int PhoneVerified { get { return Get<int>("Profile.PhoneVerified"); } set { Set("Profile.PhoneVerified", value); } }
            public int VerificationRequired { get { return Get<int>("Profile.VerificationRequired"); } set { Set("Profile.VerificationRequired", value); } }
            public DateTime? BirthDate { get { return Get<DateTime?>("Profile.BirthDate"); } set { Set("Profile.BirthDate", value); } }
            public string SchoolName { get { return Get<string>("Profile.SchoolName"); } set { Set("Profile.SchoolName", value); } }
            public string ClassName { get { return Get<string>("Profile.ClassName"); } set { Set("Profile.ClassName", value); } }
            public string PhotoUrl { get { return Get<string>("Profile.PhotoUrl"); } set { Set("Profile.PhotoUrl", value); } }
            public List<StudyClass> Classes { get { return Get("Profile.Classes", new List<StudyClass>()); } set { Set("Profile.Classes", value); } }
            public bool IsOldUser { get { return Get<bool>("Profile.IsOldUser"); } set { Set("Profile.IsOldUser", value); } }

            public bool IsNewUser
            {
                get { return !IsOldUser; }
            }
        }

        public class UserSettingsData
        {
            public event Action OnLanguageChanged;

            public LanguageCode Language
            {
                get { return Get("User.Language", LanguageCode.en_US); }
                set
                {
                    Set("User.Language", value);
                    if (OnLanguageChanged != null)
                        OnLanguageChanged();
                }
            }

            public ASRDifficulty ASRDifficultyLevel { get { return Get("User.ASRDifficultyLevel", ASRDifficulty.Medium); } set { Set("User.ASRDifficultyLevel", value); } }
            public VideoQualities VideoQuality { get { return Get("User.VideoQuality", VideoQualities.High); } set { Set("User.VideoQuality", value); } }
            public bool MusicEnabled { get { return Get("User.MusicEnabled", true); } set { Set("User.MusicEnabled", value); } }
            public float MusicVolume { get { return Get("User.MusicVolume", 1f); } set { Set("User.MusicVolume", value); } }
            public float SfxVolume { get { return Get("User.SfxVolume", 1f); } set { Set("User.SfxVolume", value); } }
            public DayOfWeek FirstDayOfWeek { get { return Get("User.FirstDayOfWeek", DayOfWeek.Monday); } set { Set("User.FirstDayOfWeek", value); } }
            public string LastOpenedLesson { get { return Get<string>("User.LastOpenedLesson"); } set { Set("User.LastOpenedLesson", value); } }
            public string LastOpenedPackage { get { return Get<string>("User.LastOpenedPackage"); } set { Set("User.LastOpenedPackage", value); } }
            public string LastOpenedTopic { get { return Get<string>("User.LastOpenedTopic"); } set { Set("User.LastOpenedTopic", value); } }
            public AppVersionResponse ContentVersionResponse { get { return Get<AppVersionResponse>("User.ContentVersionResponse"); } set { Set("User.ContentVersionResponse", value); } }

            /// <summary>Content version the server gave for the feature and this app version; 0 before the first answer.</summary>
            public int ContentVersion(int featureId)
            {
                AppContentData data = ContentVersionResponse == null ? null : ContentVersionResponse.GetContentVersion(featureId, Instance.APP_VERSION);
                return data == null ? 0 : data.version;
            }

            public int ContentVersion()
            {
                return ContentVersion(Instance.Features[0].FeatureId);
            }
        }

        public class FeatureSettings
        {
            public int FeatureId;
        }

        public class DictionarySettings
        {
            public string DictionaryId;
            public bool IsCommon;
        }

        public class ARSettings
        {
            public bool Supported;
        }

        public enum ScreenAspects { Narrow, Wide, ExtraWide }

        public enum ASRDifficulty { Easy, Medium, Hard }

        public enum VideoQualities { High, Medium, Low }

        public enum Regions { China, Japan, Thailand, Vietnam, Other, Appdev, Buffer }
    }
}
