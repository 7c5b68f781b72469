/*
 * Records app analytics by turning calls from the rest of the app into named events with key/value
 * data, and broadcasting each one to a list of analytics presentations. Init must run first: it
 * builds the two presentation objects, registers them in Presentations, initialises them, and arms
 * the one-shot user-info update. Request helpers go through SystemRequestEvent, SyncRequestEvent
 * or UserRequestEvent, which prefix the name, and then BaseRequestEvent, which merges result
 * fields into the data before SendEvent. Some events skip the list and call the two stored
 * presentation fields directly. Sync request names can also be collected across calls and flushed
 * as one event.
 */
using Dramevio;
using Dramevio.AnalyticsSystem;
using Dramevio.Core;
using System;
using System.Collections.Generic;

namespace Dramevio
{
    public static class AnalyticsService
    {
        #region Events

        #region Requests Events
        /// <summary>
        /// Prefixes joined in front of a request name by the routing helpers near the end. The
        /// SYSTEM and USER pairs are picked by whether the result carries a success value;
        /// SYNC_RESPONSE is added by SyncRequestEvent whenever a result object is given.
        /// </summary>
        private const string SYSTEM_REQUEST = "[System Request] ";
        private const string SYSTEM_RESPONSE = "[System Response] ";
        private const string SYNC_REQUEST = "[Sync Request] ";
        private const string SYNC_RESPONSE = "[Sync Response] ";
        private const string USER_REQUEST = "[User Request] ";
        private const string USER_RESPONSE = "[User Response] ";

        /// <summary>
        /// Public request names, passed to SyncRequestEvent by the wrappers below, so the sent name
        /// is either the bare text or that text with the sync response prefix.
        /// </summary>
        public const string APP_VERSION = "App Version";
        public const string SERVER_INFO = "Server Info";
        public const string GET_TOPICS = "Get Topics";
        public const string APP_DATA_MODEL = "App Data Model";
        public const string USER_DATA = "User Data";
        public const string GET_LOCALIZATION = "Get Localization";

        public const string LEARNING_PROGRESS = "Learning Progress";
        public const string OWNED_PACKAGES = "Owned Packages";
        public const string TP_VERSION = "TP Version";
        public const string LESSON_OUTRO_EXIST_RESULTS = "Lesson Outro Exist Results";

        public const string GET_LESSON_RESULT = "Get Lesson Result";
        public const string GET_TOP_LESSON_RESULT = "Get Top Lesson Result";
        public const string GET_WORDS = "Get Words";
        public const string REPEATION_VOCABULARY = "Repeation Vocabulary";
        public const string POST_LESSON_RESULT = "Post Lesson Result";
        public const string CHANGE_USER_INFO = "Change User Info";
        public const string JOIN_CLASS = "Join Class";
        public const string ADD_PROGRESS_BLOCKER = "Add Progress Blocker";
        public const string GET_PROGRESS_BLOCKER_STATUS = "Get Progress Blocker Status";
        public const string GET_PROGRESS_BLOCKER_DURATION = "Get Progress Blocker Duration";
        public const string SET_PROGRESS_BLOCKER_DURATION = "Set Progress Blocker Duration";
        public const string WALLET_BALANCE = "Wallet Balance";
        public const string WALLET_DEPOSIT = "Wallet Deposit";
        public const string WALLET_WITHDRAW = "Wallet Withdraw";

        /// <summary>
        /// Private request names, used only by the system and user request wrappers in this class,
        /// which always add a request or response prefix.
        /// </summary>
        private const string SPID_INFO = "SPID Info";
        private const string RESOURCE_MANIFEST = "Resource Manifest";
        private const string CHECK_SIGN_IN = "Check Sign In";
        private const string GET_SUBTITLES = "Get Subtitles";
        private const string GET_RESOURCES_FOR_LESSON = "Get Resources For Lesson";
        private const string GET_RESOURCES_FOR_MINIGAME = "Get Resources For Minigame";
        private const string GET_SOUNDS_FOR_TOPIC_ID = "Get Sounds For Topic ID";
        private const string GET_SOUNDS_FOR_LESSON_ID = "Get Sounds For Lesson ID";
        private const string GET_VIDEO_FOR_LESSON_ID = "Get Video For Lesson ID";
        private const string WECHAT_AUTOLOGON = "WeChat AutoLogon";
        private const string CHECK_WECHAT_USER_EXISTS = "Check WeChat User Exists";
        private const string CHECK_WECHAT_PHONE_EXISTS = "Check WeChat Phone Exists";
        private const string GET_WECHAT_USER_PHONE = "Get WeChat User Phone";
        private const string REGISTER = "Register";
        private const string LOGIN = "Login";
        private const string PHONE_CHECK = "Phone Check";
        private const string CHECK_EMAIL = "Email Check";
        private const string CHECK_USERNAME = "Username Check";
        private const string SMS_SEND = "SMS Send";
        private const string SMS_VERIFY = "SMS Verify";
        private const string UPDATE_USER_PHONE = "Update User Phone";
        private const string USER_DASHBOARD_DATA = "User Dashboard Data";
        private const string ACTIVATE_LICENSE = "Activate License";
        private const string SHARE_REPORT = "Share Report";
        private const string GET_CLASS_INFO = "Get Class Info";
        #endregion

        /// <summary>
        /// Names for user, lesson, UI and error events; these are sent exactly as written, with no
        /// request or response prefix.
        /// </summary>
        private const string NAVIGATION = "[Navigation]";
        private const string SHARE = "[Share]";
        private const string APP_UPDATE_USER_CHOISE = "[App Update] User Choise";
        private const string LOGOUT = "[User] Logout";
        private const string SHOW_BIRTHDAY_CAKE = "[User] Birthday Event";
        private const string SET_ASR_DIFFICULTY = "[User] Set ASR Difficulty";
        private const string BUY_PACKAGE = "[User] Buy Package";
        private const string PRELOAD_PACKAGE = "[User] Preload Package";
        private const string OPEN_DASHBOARD_TAB = "[User] Open Dashboard Tab";
        private const string RANKING_FILTER_CHANGE_TO = "[User] Ranking Filter Change To";
        private const string PACKAGE_FILTER_CHANGE_TO = "[User] Package Filter Change To";
        private const string DATE_FILTER_CHANGE_TO = "[User] Date Filter Change To";
        private const string TOPIC_SELECTOR = "[User] Topic Selector";
        private const string LESSON_SELECTOR = "[User] Lesson Selector";
        private const string LESSON_START = "[Lesson] Start";
        private const string LESSON_COMPLETE = "[Lesson] Complete";
        private const string LESSON_FAIL = "[Lesson] Fail";
        private const string LESSON_RESTART = "[Lesson] Restart";
        private const string LESSON_QUIT = "[Lesson] Quit";
        private const string SHOW_WINDOW = "[UI] Show Window";
        private const string HIDE_WINDOW = "[UI] Hide Window";
        private const string USER_ERROR = "[Error] User Error";
        private const string NETWORK_ERROR = "[Error] Network Error";
        private const string SERVER_ERROR = "[Error] Server Error";

        #region Legacy IDs
        public const string PandaIcon = "PandaIcon";
        public const string CartoonIcon = "CartoonIcon";
        public const string SystemBackScreenID = "SystemBackScreenID";
        public const string CartoonABCToggle = "CartoonABCToggle";
        public const string CartoonFoxToggle = "CartoonFoxToggle";
        public const string CartoonJinglesToggle = "CartoonJinglesToggle";
        public const string PandaGameToggle = "PandaGameToggle";
        public const string CartoonSelectorBack = "CartoonSelectorBack";
        public const string PandaMetascreenBack = "PandaMetascreenBack";
        public const string NotEnoughStarsID = "NotEnoughStarsID";
        public const string RewardID = "RewardID";
        public const string PandaGameStart = "PandaGameStart";
        #endregion

        #endregion

        #region Instans

        /// <summary>
        /// Kept apart from Presentations so that share and lesson events can call methods specific
        /// to each type; they stay null until Init runs.
        /// </summary>
        private static Dramevio.AnalyticsSystem.FabricAnalyticsPresentation _fabricAnaliticsPresentation;
        private static Dramevio.AnalyticsSystem.FlurryAnalyticsPresentation _flurryAnaliticsPresentation;

        /// <summary>
        /// Every broadcast loops over this list in insertion order. It only gains members in Init
        /// and is never cleared.
        /// </summary>
        private static readonly List<IAnalyticsPresentation> Presentations
            = new List<IAnalyticsPresentation>();
        #endregion

        #region User data
        /// <summary>
        /// One-shot gate for SetUserInfo: Init sets it to true, and SetUserInfo clears it after
        /// forwarding, so later calls return early until something sets it to true again.
        /// </summary>
        public static bool NeedToUpdateUserInfo { get; set; }

        #endregion

        #region Init

        /// <summary>
        /// Holds sync request names collected by PushSyncRequestAnalyticsData until
        /// SendSyncRequestAnalyticsData sends them and resets this to null.
        /// </summary>
        private static AnalyticsService.SyncRequestAnalyticsData _syncRequestAnalyticsData = null;


        /// <summary>
        /// Must run before any event method. Otherwise the list is empty and broadcasts do nothing,
        /// while direct calls on the two fields throw NullReferenceException. A second call adds
        /// two more instances, so each broadcast then reaches each presentation type twice.
        /// </summary>
        public static void Init()
        {
            _fabricAnaliticsPresentation = new FabricAnalyticsPresentation();
            _flurryAnaliticsPresentation = new FlurryAnalyticsPresentation();

            Presentations.Add(_fabricAnaliticsPresentation);
            Presentations.Add(_flurryAnaliticsPresentation);

            // Each presentation is initialised only after both have been added, in the order they
            // were added.
            foreach (IAnalyticsPresentation p in Presentations)
                p.Init();

            NeedToUpdateUserInfo = true;
        }

        /// <summary>
        /// Forwards the user profile to every presentation once per arming of NeedToUpdateUserInfo.
        /// It also writes each field to the Unity log, after the gate check and before the null
        /// birth date is replaced.
        /// </summary>
        public static void SetUserInfo(string id, string username, string email, string phone, DateTime? birthDate, UnityEngine.Analytics.Gender? gender)
        {
            if (!NeedToUpdateUserInfo) return;

            UnityEngine.Debug.Log("User Info: ");
            UnityEngine.Debug.Log("Id = " + id);
            UnityEngine.Debug.Log("Username = " + username);
            UnityEngine.Debug.Log("Email = " + email);
            UnityEngine.Debug.Log("Phone = " + phone);
            UnityEngine.Debug.Log("BirthDate = " + birthDate);
            // Calling ToString on a null Nullable<Gender> returns an empty string, so a missing
            // gender logs as "Gender = " and does not throw.
            UnityEngine.Debug.Log("Gender = " + gender.ToString());

            // Presentations take a non-nullable DateTime, so a missing birth date becomes
            // DateTime's default value, DateTime.MinValue, and that value is sent.
            if (birthDate == null)
                birthDate = new DateTime();

            foreach (IAnalyticsPresentation p in Presentations)
            {
                p.SetUserInfo(id, username, email, phone, (DateTime)birthDate, gender);
            }

            // Cleared only after the loop, so if a presentation throws, the flag stays set and the
            // next call tries again.
            NeedToUpdateUserInfo = false;
        }


        #endregion

        #region Request Events
        #region System Sync Request Events

        /// <summary>
        /// Each sync wrapper is called once with a null result, which sends the bare name with
        /// Result "Performing", and again with a filled result, which sends "[Sync Response] " plus
        /// the name with Result "Success" or "Fail".
        /// </summary>
        public static void ServerInfoRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SyncRequestEvent(SERVER_INFO, result, data);


        public static void AppVersionRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SyncRequestEvent(APP_VERSION, result, data);

        public static void AppDataModelRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SyncRequestEvent(APP_DATA_MODEL, result, data);

        public static void UserDataRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SyncRequestEvent(USER_DATA, result, data);

        public static void GetLocalizationRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
           => SyncRequestEvent(GET_LOCALIZATION, result, data);

        public static void GetTopicsRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(GET_TOPICS, result, data);

        public static void GetWordsRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(GET_WORDS, result, data);

        public static void LearningProgressRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
           => SyncRequestEvent(LEARNING_PROGRESS, result, data);

        public static void OwnedPackagesRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
           => SyncRequestEvent(OWNED_PACKAGES, result, data);

        public static void TPVersionRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
           => SyncRequestEvent(TP_VERSION, result, data);

        public static void LessonOutroExistResultsRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
           => SyncRequestEvent(LESSON_OUTRO_EXIST_RESULTS, result, data);

        /// <summary>
        /// The method name differs from the event name: this sends under "Change User Info".
        /// </summary>
        public static void ChangeNicknameRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => SyncRequestEvent(CHANGE_USER_INFO, result, data);

        public static void JoinClassRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(JOIN_CLASS, result, data);

        public static void ProgressBlockerStatusRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(GET_PROGRESS_BLOCKER_STATUS, result, data);

        public static void ProgressBlockerDurationRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => SyncRequestEvent(GET_PROGRESS_BLOCKER_DURATION, result, data);

        public static void SetProgressBlockerDurationRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => SyncRequestEvent(SET_PROGRESS_BLOCKER_DURATION, result, data);

        public static void AddProgressBlockerRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => SyncRequestEvent(ADD_PROGRESS_BLOCKER, result, data);

        public static void WalletBalanceRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(WALLET_BALANCE, result, data);

        public static void WalletDepositRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(WALLET_DEPOSIT, result, data);

        public static void WalletWithdrawRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => SyncRequestEvent(WALLET_WITHDRAW, result, data);
        #endregion

        #region System Request Events
        /// <summary>
        /// These two overloads take no data, so only the Result field and a request or response
        /// prefix are sent.
        /// </summary>
        public static void SPIDInfoRequest(RequestResultTemplate result)
            => SystemRequestEvent(SPID_INFO, result);

        public static void ResourcesManifestRequest(RequestResultTemplate result)
            => SystemRequestEvent(RESOURCE_MANIFEST, result);

        public static void CheckSignInRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(CHECK_SIGN_IN, result, data);


        public static void GetSubtitlesRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_SUBTITLES, result, data);

        public static void GetResourcesForLesson(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_RESOURCES_FOR_LESSON, result, data);


        public static void GetResourcesForMinigame(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_RESOURCES_FOR_MINIGAME, result, data);

        public static void GetSoundsForTopicId(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_SOUNDS_FOR_TOPIC_ID, result, data);

        public static void GetSoundsForLessonId(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_SOUNDS_FOR_LESSON_ID, result, data);

        public static void GetVideoForLessonId(RequestResultTemplate result, Dictionary<string, object> data = null)
            => SystemRequestEvent(GET_VIDEO_FOR_LESSON_ID, result, data);
        #endregion

        #region System Async Request Events
        /// <summary>
        /// These go through UserRequestEvent, so they are sent under the user request and response
        /// prefixes even though they sit in this system group.
        /// </summary>
        public static void UserDashboardDataRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
          => UserRequestEvent(USER_DASHBOARD_DATA, result, data);

        public static void GetClassInfoRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => UserRequestEvent(GET_CLASS_INFO, result, data);

        public static void ShareReportRequest(RequestResultTemplate result, Dictionary<string, object> data = null)
         => UserRequestEvent(SHARE_REPORT, result, data);

        #endregion

        public static void PhoneCheckEvent(RequestResultTemplate eventStartData, Dictionary<string, object> eventExtraParams = null)
            => UserRequestEvent(PHONE_CHECK, eventStartData, eventExtraParams);

        public static void SMSSendEvent(RequestResultTemplate result)
            => UserRequestEvent(SMS_SEND, result);

        public static void SMSVerifyEvent(RequestResultTemplate result)
           => UserRequestEvent(SMS_VERIFY, result);

        public static void UpdateUserPhoneEvent(RequestResultTemplate result)
          => UserRequestEvent(UPDATE_USER_PHONE, result);

        /// <summary>
        /// Only the presence of a non-empty token is recorded, as the fixed value "Provided"; the
        /// token text is never put into the event data. A null or empty token sends the event with
        /// just the Result field.
        /// </summary>
        public static void WeChatAutoLogonEvent(RequestResultTemplate result, string token = null)
        {
            var data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(token)) data.Add("Token:", "Provided");

            UserRequestEvent(WECHAT_AUTOLOGON, result, data);
        }

        /// <summary>
        /// Each identifier becomes a field only when it is non-empty, so the event may carry zero,
        /// one or both of them.
        /// </summary>
        public static void CheckWeChatUserExistsEvent(RequestResultTemplate result, string unionId = null, string openId = null)
        {
            var data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(unionId)) data.Add("UnionId:", unionId);
            if (!string.IsNullOrEmpty(openId)) data.Add("OpenId:", openId);

            UserRequestEvent(CHECK_WECHAT_USER_EXISTS, result, data);
        }

        public static void CheckWeChatPhoneExistsEvent(RequestResultTemplate result, string phone = null, string unionId = null)
        {
            var data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(phone)) data.Add("Phone:", phone);
            if (!string.IsNullOrEmpty(unionId)) data.Add("UnionId:", unionId);

            UserRequestEvent(CHECK_WECHAT_PHONE_EXISTS, result, data);
        }

        public static void GetWeChatUserPhoneEvent(RequestResultTemplate result, string unionId = null, string openId = null)
        {
            var data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(unionId)) data.Add("UnionId:", unionId);
            if (!string.IsNullOrEmpty(openId)) data.Add("OpenId:", openId);

            UserRequestEvent(GET_WECHAT_USER_PHONE, result, data);
        }




        /// <summary>
        /// Sent under "Email Check" whatever contact data the caller passes in.
        /// </summary>
        public static void CheckUserContactEvent(RequestResultTemplate result, Dictionary<string, object> data = null)
           => UserRequestEvent(CHECK_EMAIL, result, data);

        public static void CheckUsernameExistsEvent(RequestResultTemplate result, Dictionary<string, object> data = null)
           => UserRequestEvent(CHECK_USERNAME, result, data);


        /// <summary>
        /// A null phoneNumber is still added, with a null value, because this method does not check
        /// it.
        /// </summary>
        public static void RegisterEvent(string phoneNumber, RequestResultTemplate result)
        {
            var data = new Dictionary<string, object>
            {
                { "Phone number:", phoneNumber}
            };

            UserRequestEvent(REGISTER, result, data);
        }

        /// <summary>
        /// The key for primaryKey depends on the source: WeChat gives "UnionId:", and every other
        /// source gives the text of LoginSources.Phone (the enum member name with no colon). So a
        /// non-WeChat login is always labelled as a phone key. A null result is turned into an
        /// empty template later, so the event goes out as a user request with Result "Performing".
        /// </summary>
        public static void LoginEvent(
            AppSettings.AuthorizationSettings.LoginSources source, string primaryKey, RequestResultTemplate result = null)
        {
            string primaryKeyTitle = (source == AppSettings.AuthorizationSettings.LoginSources.WeChat) ? "UnionId:" : AppSettings.AuthorizationSettings.LoginSources.Phone.ToString();

            var data = new Dictionary<string, object>
            {
                { "Source:", source.ToString()},
                { primaryKeyTitle, primaryKey}
            };

            UserRequestEvent(LOGIN, result, data);
        }

        /// <summary>
        /// Package ids are recorded only if a non-empty type is given; without a type the list is
        /// ignored. For type "X" and packages ["a", "b"] the data is Type: X, PackageId[0]: a,
        /// PackageId[1]: b.
        /// </summary>
        public static void ActivateLicenseRequest(RequestResultTemplate result, string type = null, List<string> packages = null)
        {
            var data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(type))
            {
                data.Add("Type:", type);
                if (packages != null)
                    for (int i = 0; i < packages.Count; i++)
                        data.Add($"PackageId[{i}]", packages[i]);
            }

            UserRequestEvent(ACTIVATE_LICENSE, result, data);
        }
        #endregion

        #region User custom Events

        /// <summary>
        /// Custom events skip the request formatting entirely: no prefix and no Result field, just
        /// the name and the data given here.
        /// </summary>
        public static void LogoutEvent(bool manual)
        {
            SendEvent(LOGOUT, new Dictionary<string, object>
            {
               { "Manual:", manual }
            });
        }

        public static void NavigationEvent(string from, string to)
        {
            SendEvent(NAVIGATION, new Dictionary<string, object>
            {
                { "To:", to },
                { "From:", from }
            });
        }

        /// <summary>
        /// The bool becomes a readable label: true sends "Launched", false sends "Canceled".
        /// </summary>
        public static void AppUpdateUserChoise(bool accepted)
        {
            SendEvent(APP_UPDATE_USER_CHOISE, new Dictionary<string, object>
            {
                { "Choise:", accepted ? "Launched" : "Canceled" }
            });
        }

        /// <summary>
        /// Does not use the Presentations loop: each of the two stored presentations gets its own
        /// call shape, so a presentation added to the list later would not receive shares. Requires
        /// Init first, because both fields are dereferenced directly.
        /// </summary>
        public static void ShareEvent(string userID, string contentName, string shareUrl)
        {
            // The Fabric presentation gets a typed share call with the network name as a string;
            // URL and user id go in as extra data.
            _fabricAnaliticsPresentation.ShareEvent(
                UnityEngine.Analytics.SocialNetwork.WeChat.ToString(),
                contentName,
                new Dictionary<string, object>
                {
                    {"URL:", shareUrl },
                    {"UserId:", userID }
                });

            // The Flurry presentation gets a generic event under "[Share]", with all four values
            // flattened into data; the network is passed as the enum value, not its string.
            _flurryAnaliticsPresentation.SendEvent(SHARE,
                new Dictionary<string, object>
                {
                    {"URL:", shareUrl },
                    {"UserId:", userID },
                    {"Content Name:", contentName },
                    {"SocialNetwork:", UnityEngine.Analytics.SocialNetwork.WeChat }
                });
        }

        public static void ShowBirthdayEvent(bool manual)
        {
            SendEvent(SHOW_BIRTHDAY_CAKE, new Dictionary<string, object>
            {
                { "Manual:", manual }
            });
        }

        public static void SetASRDifficultyEvent(string difficulty)
        {
            SendEvent(SET_ASR_DIFFICULTY, new Dictionary<string, object>
            {
                { "To:", difficulty }
            });
        }

        public static void BuyPackageEvent(string packageId)
        {
            SendEvent(BUY_PACKAGE, new Dictionary<string, object>
            {
                { "PackageId:", packageId }
            });
        }

        public static void PreloadPackageEvent(Dictionary<string,object> data)
        {
            SendEvent(PRELOAD_PACKAGE, data);
        }

        public static void OpenDashboardTabEvent(string tabName)
        {
            SendEvent(OPEN_DASHBOARD_TAB, new Dictionary<string, object>
            {
                { "Tab:", tabName }
            });
        }

        /// <summary>
        /// The bool becomes a label: true sends By "Points", false sends By "Time". This key has no
        /// trailing colon, unlike most keys here.
        /// </summary>
        public static void RankingFilterChangeEvent(bool byPoints)
        {
            SendEvent(RANKING_FILTER_CHANGE_TO, new Dictionary<string, object>
            {
                { "By", byPoints ? "Points" : "Time" }
            });
        }

        public static void PackageFilterChangeEvent(string packageId)
        {
            SendEvent(PACKAGE_FILTER_CHANGE_TO, new Dictionary<string, object>
            {
                { "PackageId:", packageId }
            });
        }

        /// <summary>
        /// ToShortDateString uses the current thread culture, so the same dates may be sent in
        /// different formats on different devices.
        /// </summary>
        public static void DateFilterChangeEvent(string filterType, DateTime startDate, DateTime endDate)
        {
            SendEvent(DATE_FILTER_CHANGE_TO, new Dictionary<string, object>
            {
                { "Type:", filterType },
                { "From:", startDate.ToShortDateString() },
                { "To:", endDate.ToShortDateString() }
            });
        }
        #region SelectorWindow

        /// <summary>
        /// Starts a timed event that CloseTopicSelectorEvent ends under the same name, so the two
        /// calls must pair up for a duration to be measured. Manual is the inverse of forced:
        /// forced=true records Manual false.
        /// </summary>
        public static void OpenTopicSelectorEvent(string packageId, bool forced)
        {
            StartTimedEvent(TOPIC_SELECTOR, new Dictionary<string, object>
            {
                { "PackageId:", packageId},
                { "Manual:", !forced},
            });
        }

        public static void CloseTopicSelectorEvent(string packageId)
        {
            EndTimedEvent(TOPIC_SELECTOR, new Dictionary<string, object>
            {
                { "PackageId:", packageId}
            });
        }

        /// <summary>
        /// Opens the lesson selector timing window; CloseLessonSelectorEvent must end it under the
        /// same LESSON_SELECTOR name.
        /// </summary>
        public static void OpenLessonSelectorEvent(string topicId)
        {
            StartTimedEvent(LESSON_SELECTOR, new Dictionary<string, object>
            {
                { "TopicId:", topicId }
            });
        }

        public static void CloseLessonSelectorEvent(string topicId)
        {
            EndTimedEvent(LESSON_SELECTOR, new Dictionary<string, object>
            {
                { "TopicId:", topicId}
            });
        }


        #endregion
        #region LessonProcessor Events
        /// <summary>
        /// The same dictionary instance goes to both presentations: the Fabric presentation gets a
        /// typed lesson-start call keyed by lessonId, and the Flurry presentation gets a plain
        /// "[Lesson] Start" event. Requires Init first.
        /// </summary>
        public static void LessonStartEvent(string lessonId, string intMode)
        {
            var data = new Dictionary<string, object>
            {
                { "LessonId:", lessonId},
                { "IntMode:", intMode}
            };

            _fabricAnaliticsPresentation.LessonStartEvent(lessonId, data);
            _flurryAnaliticsPresentation.SendEvent(LESSON_START, data);
        }

        public static void LessonCompleteEvent(string lessonId, float score)
        {
            var data = new Dictionary<string, object>
            {
                { "LessonId:", lessonId},
                { "Score:", score}
            };

            // Success is signalled to the Fabric presentation by the true flag; LessonFailEvent
            // makes the same call with false.
            _fabricAnaliticsPresentation.LessonCompleteEvent(lessonId, true, score, data);
            _flurryAnaliticsPresentation.SendEvent(LESSON_COMPLETE, data);
        }

        public static void LessonFailEvent(string lessonId, float score)
        {
            var data = new Dictionary<string, object>
            {
                { "LessonId:", lessonId},
                { "Score:", score}
            };

            // Failure shares the completion call on the Fabric side with success=false, while the
            // Flurry presentation gets a separate "[Lesson] Fail" event name.
            _fabricAnaliticsPresentation.LessonCompleteEvent(lessonId, false, score, data);
            _flurryAnaliticsPresentation.SendEvent(LESSON_FAIL, data);
        }

        public static void LessonRestartEvent(string lessonId)
        {
            var data = new Dictionary<string, object>
            {
                { "LessonId:", lessonId}
            };

            // Restart and quit go to both stored presentations under the same event name,
            // bypassing the Presentations list.
            _fabricAnaliticsPresentation.SendEvent(LESSON_RESTART, data);
            _flurryAnaliticsPresentation.SendEvent(LESSON_RESTART, data);
        }

        public static void LessonQuitEvent(string lessonId)
        {
            var data = new Dictionary<string, object>
            {
                { "LessonId:", lessonId}
            };

            _fabricAnaliticsPresentation.SendEvent(LESSON_QUIT, data);
            _flurryAnaliticsPresentation.SendEvent(LESSON_QUIT, data);
        }

        #endregion
        #region UI Events
        public static void ShowWindowEvent(string windowName)
        {
            SendEvent(SHOW_WINDOW, new Dictionary<string, object>
            {
                { "Type:", windowName }
            });
        }

        public static void HideWindowEvent(string windowName)
        {
            SendEvent(HIDE_WINDOW, new Dictionary<string, object>
            {
                { "Type:", windowName }
            });
        }
        #endregion
        #region Error Events
        /// <summary>
        /// The message is stored under the key "Type:", not under a message key as in the network
        /// and server error events.
        /// </summary>
        public static void UserErrorEvent(string message)
        {
            SendEvent(USER_ERROR, new Dictionary<string, object>
            {
                { "Type:", message }
            });
        }

        /// <summary>
        /// A null url is still added as a key with a null value, so every network error event
        /// carries both keys.
        /// </summary>
        public static void NetworkErrorEvent(string message, string url = null)
        {
            SendEvent(NETWORK_ERROR, new Dictionary<string, object>
            {
                { "Message", message },
                {"URL:", url }
            });
        }

        /// <summary>
        /// The message text is picked from the reachability flag at send time: "Lost connection"
        /// when AppSettings.NetworkReachable is false, otherwise "Empty or wrong response".
        /// </summary>
        public static void ServerErrorEvent(string url = null)
        {
            string message = (!AppSettings.NetworkReachable) ? "Lost connection" : "Empty or wrong response";

            SendEvent(SERVER_ERROR, new Dictionary<string, object>
            {
                { "Message", message},
                {"URL:", url }
            });
        }
        #endregion
        #endregion

        #region Send Event

        /// <summary>
        /// Shared end point of the three routing helpers. A null result becomes an empty template
        /// whose success is null, so it formats as "Performing"; a null data becomes an empty
        /// dictionary, so the merge has something to loop over. The formatted copy is what gets
        /// sent; the caller's dictionary is not changed.
        /// </summary>
        private static void BaseRequestEvent(string eventName,
            RequestResultTemplate result, Dictionary<string, object> data = null)
        {
            if (result == null) result = new RequestResultTemplate();

            if (data == null) data = new Dictionary<string, object>();

            var dataWithResultFormatting = result.ResultDataFormatting(data);

            SendEvent(eventName, dataWithResultFormatting);
        }

        private static void SystemRequestEvent(string eventName,
            RequestResultTemplate result, Dictionary<string, object> data = null)
        {
          // A missing result and a result with success null both count as a request; only a result
          // holding true or false gets the response prefix. Example: new
          // RequestResultTemplate(true) with SPID_INFO sends "[System Response] SPID Info".
          eventName = ((result?.success == null) ? SYSTEM_REQUEST : SYSTEM_RESPONSE) + eventName;

            BaseRequestEvent(eventName, result, data);
        }

        private static void SyncRequestEvent(string eventName,
            RequestResultTemplate result, Dictionary<string, object> data = null)
        {
            // Here the test is only whether a result object exists, not whether it has a success
            // value. So a result created with no status is sent as "[Sync Response] " plus the
            // name with Result "Performing", and a null result sends the bare name with no prefix.
            if (result != null)
                eventName = SYNC_RESPONSE + eventName;

            BaseRequestEvent(eventName, result, data);
        }

        private static void UserRequestEvent(string eventName,
            RequestResultTemplate result, Dictionary<string, object> data = null)
        {
            // Same rule as SystemRequestEvent: the response prefix is added only when result is
            // non-null and its success has a value.
            eventName = ((result?.success == null) ? USER_REQUEST : USER_RESPONSE) + eventName;

            BaseRequestEvent(eventName, result, data);
        }

        /// <summary>
        /// This overload sends only the name to each presentation, with no data and no log call.
        /// </summary>
        public static void SendEvent(string eventName)
        {
            foreach(IAnalyticsPresentation p in Presentations)
                p.SendEvent(eventName);
        }

        /// <summary>
        /// Central broadcast: the event is passed to the log helper, then to each registered
        /// presentation in list order with the same dictionary instance.
        /// </summary>
        public static void SendEvent(string eventName, Dictionary<string, object> data)
        {
            PrintEventToLog(eventName, data);

            foreach (IAnalyticsPresentation p in Presentations)
                p.SendEvent(eventName, data);
        }

        /// <summary>
        /// Timed events go through the same list as plain events; the end call must use the same
        /// name for a presentation to match them.
        /// </summary>
        private static void StartTimedEvent(string eventName, Dictionary<string, object> data)
        {
            PrintEventToLog(eventName, data);

            foreach (IAnalyticsPresentation p in Presentations)
                p.StartTimedEvent(eventName, data);
        }

        private static void EndTimedEvent(string eventName, Dictionary<string, object> data)
        {
            PrintEventToLog(eventName, data);

            foreach (IAnalyticsPresentation p in Presentations)
                p.EndTimedEvent(eventName, data);
        }

        /// <summary>
        /// Lazily creates the collector on first push, so names from several calls build up in one
        /// batch until SendSyncRequestAnalyticsData runs.
        /// </summary>
        public static void PushSyncRequestAnalyticsData(string requestName)
        {
            if (_syncRequestAnalyticsData == null)
                _syncRequestAnalyticsData = new SyncRequestAnalyticsData();

            _syncRequestAnalyticsData.AddRequest(requestName);
        }

        /// <summary>
        /// Does nothing if no name has been pushed since the last send. Otherwise the url is added
        /// once, the batch is sent under a fixed name, and the collector is dropped so the next
        /// push starts again from Request[0].
        /// </summary>
        public static void SendSyncRequestAnalyticsData(string url)
        {
            if (_syncRequestAnalyticsData == null) return;

            _syncRequestAnalyticsData.AddUrl(url);

            SendEvent("[Sync Request] Performing:", _syncRequestAnalyticsData.Data);

            _syncRequestAnalyticsData = null;
        }

        /// <summary>
        /// Maps the tri-state result to a label: null gives "Performing", true gives "Success",
        /// false gives "Fail". ResultDataFormatting relies on these exact strings.
        /// </summary>
        private static string RequestResultToString(bool? result)
        {
            string success = (result != null) ? (bool)result ? "Success" : "Fail" : "Performing";
            return success;
        }

        private static void PrintEventToLog(string eventName, Dictionary<string, object> data)
        {
        }
        #endregion

        #region Sub Analytics Objects

        /// <summary>
        /// Carries the outcome of one request: success is null while the request is still under
        /// way, and true or false once it has finished. The error fields are only sent when success
        /// is false.
        /// </summary>
        public class RequestResultTemplate
        {
            public bool? success;

            public string errorCode;

            public string errorDescription;

            public RequestResultTemplate(bool? eventResultStatus = null, string eventResultErrorCode = null, string eventResultErrorDescription = null)
            {
                success = eventResultStatus;
                // Null error fields are stored as empty strings, so a failed result always adds
                // both error keys with string values, never null.
                errorCode = (eventResultErrorCode != null) ? eventResultErrorCode : string.Empty;
                errorDescription = (eventResultErrorDescription != null) ? eventResultErrorDescription : string.Empty;
            }

            /// <summary>
            /// Builds a new dictionary: first Result, then errorCode and errorDescription only for
            /// "Fail", then every caller entry in enumeration order. Example: success=false,
            /// errorCode "E1", description "timeout", and data {Phone: p} gives Result: Fail,
            /// errorCode: E1, errorDescription: timeout, Phone: p. Dictionary.Add throws
            /// ArgumentException if data already holds one of these keys.
            /// </summary>
            public Dictionary<string, object> ResultDataFormatting(Dictionary<string, object> data)
            {
                var dataFormatting = new Dictionary<string, object>();

                string result = RequestResultToString(success);
                dataFormatting.Add("Result:", result);

                // Error details are attached only when the label is exactly "Fail", so successful
                // and in-progress results never carry error keys.
                if (result == "Fail")
                {
                    dataFormatting.Add("errorCode:", errorCode);
                    dataFormatting.Add("errorDescription:", errorDescription);
                }

                foreach (var item in data)
                    dataFormatting.Add(item.Key, item.Value);

                return dataFormatting;
            }
        }

        /// <summary>
        /// Collects the request names of one sync batch in a single dictionary. Keys are numbered
        /// by the current entry count, and a later value for an existing key is ignored.
        /// </summary>
        private class SyncRequestAnalyticsData
        {
            /// <summary>
            /// Exposes the live dictionary, not a copy, so the sent event and this object share one
            /// instance.
            /// </summary>
            public Dictionary<string, object> Data => _analyticsData;

            private Dictionary<string, object> _analyticsData;

            public SyncRequestAnalyticsData()
            {
                _analyticsData = new Dictionary<string, object>();
            }

            internal void AddRequest(string requestName)
            {
                // The index is the current entry count. For three pushes, A, B and A, this gives
                // Request[0]: A, Request[1]: B and Request[2]: A, so repeated names are kept as
                // separate entries.
                string key = "Request[" + _analyticsData.Count + "]";

                Add(key, requestName);
            }

            /// <summary>
            /// Added at send time after all requests, so "URL:" is the last key in the batch; Add
            /// stops a second url from replacing the first.
            /// </summary>
            internal void AddUrl(string url)
            {
                string key = "URL:";

                Add(key, url);
            }

            /// <summary>
            /// Keeps the first value for a key and silently ignores later ones, so adding a key
            /// that already exists never throws.
            /// </summary>
            private void Add(string key, string value)
            {
                if (!_analyticsData.ContainsKey(key))
                    _analyticsData.Add(key, value);
            }
        }
        #endregion
    }
}
