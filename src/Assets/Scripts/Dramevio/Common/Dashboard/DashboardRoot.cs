/*
 * Controls the dashboard window: it caches server responses by class, package and date range and
 * passes the current one to the active tab. Init replaces the cache with the initial response
 * stored under today's key and opens the first tab. The class and package selectors only change
 * the selected ids and raise flags. Update reacts to a flag by running GetResponse, which uses the
 * cache or loads the data through AppDataProvider, stores it, records its key in
 * _currentDataResponse and re-initializes the active tab. Static helpers format durations with
 * rich-text size and colour tags and guard divisors against zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Dashboard;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
    public class DashboardRoot : AnimatedWindow
    {
        public Action OnWindowHide;

        public const float SLIDER_VISUALISE_MIN_VALUE = 0.05f;

        [SerializeField]
        private DashboardTimeFilter _timeFilter;

        [SerializeField]
        private List<DashboardTab> _tabs;

        /// <summary>
        /// "all" means no package filter; GetActivePackageName, the CurrentTab setter and
        /// CreateKey's default use the same literal.
        /// </summary>
        [HideInInspector]
        public string selectedPackageID = "all";
        [HideInInspector]
        public string selectedClassID = "all";

        private const string ALL_SELECTED = "udb_all_packages";
        private const string TIME_D = "udb_time_d";
        private const string TIME_H = "udb_time_h";
        private const string TIME_M = "udb_time_m";
        private const string TIME_MIN = "udb_time_min";

        private const string TEXT_SIZE_OPEN_TAG = "<size={0}>";
        private const string TEXT_SIZE_CLOSED_TAG = "</size>";
        private const int SPACE_SIZE = 10;

        private const string TEXT_COLOR_OPEN_TAG = "<color={0}>";
        private const string TEXT_COLOR_CLOSED_TAG = "</color>";
        private const string TEXT_COLOR_PINK_CODE = "#EF8FD9FF";
        private const string TEXT_COLOR_GREEN_CODE = "#59D143FF";
        private const string TEXT_COLOR_ORANGE_CODE = "#FFB133FF";

        /// <summary>
        /// A space shrunk to size 10 by a rich-text tag, placed between numbers and units and
        /// between duration parts.
        /// </summary>
        private static readonly string SPACE = string.Format(TEXT_SIZE_OPEN_TAG, SPACE_SIZE) + " " + TEXT_SIZE_CLOSED_TAG;
        private static readonly string OPEN_PINK = string.Format(TEXT_COLOR_OPEN_TAG, TEXT_COLOR_PINK_CODE);
        private static readonly string OPEN_GREEN = string.Format(TEXT_COLOR_OPEN_TAG, TEXT_COLOR_GREEN_CODE);
        private static readonly string OPEN_ORANGE = string.Format(TEXT_COLOR_OPEN_TAG, TEXT_COLOR_ORANGE_CODE);

        public DashboardTab CurrentTab
        {
            get { return _currentTab; }
            // Switching tabs closes the old tab and locks the time filter only for the progress
            // tab. Summary, attendance and ranking always show all packages: if a package was
            // selected, the all-package response is fetched first and the tab is initialized in
            // the callback; otherwise the cached current response is used at once.
            set
            {
                if (value == _currentTab)
                    return;

                if (_currentTab != null)
                    _currentTab.Close();

                if (value is DashboardProgress)
                {
                    LockTimeFilter();
                }
                else
                {
                    UnlockTimeFilter();
                }

                if (value is DashboardSummary || value is DashboardAttendance || value is DashboardRanking)
                {
                    if (!selectedPackageID.Equals("all"))
                    {
                        selectedPackageID = "all";
                        // The callback ignores r because GetResponse has already stored the
                        // response and pointed _currentDataResponse at its key.
                        StartCoroutine(GetResponse((r) => value.Init(_responsesByPackageId[_currentDataResponse])));
                    }
                    else
                    {
                        value.Init(_responsesByPackageId[_currentDataResponse]);
                    }
                }
                else
                    value.Init(_responsesByPackageId[_currentDataResponse]);

                if (_currentTab != null && _currentTab != value)
                    UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/tab_on_tap");

                _currentTab = value;
            }
        }

        /// <summary>
        /// Starts true, so the first Update fetches data for the time filter's range and
        /// re-initializes the tab; if that range and filter match the key created in Init, the
        /// cache answers it.
        /// </summary>
        private bool _needUpdatePackages = true;
        private bool _needUpdateClasses;

        private Dictionary<string, UserDashboardDataResponse> _responsesByPackageId = new Dictionary<string, UserDashboardDataResponse>();

        private DashboardTab _currentTab;
        /// <summary>
        /// Cache key of the response shown now; every tab init reads the cache through this key.
        /// </summary>
        private string _currentDataResponse = string.Empty;

        public void Init(UserDashboardDataResponse resp)
        {
            _responsesByPackageId = new Dictionary<string, UserDashboardDataResponse>();
            selectedClassID = !string.IsNullOrEmpty(resp.classId) ? resp.classId : "all";

            // The key pattern is "class_all_dd.MM.yyyy_dd.MM.yyyy", with today as both start and
            // end.
            _currentDataResponse = CreateKey(selectedClassID, System.DateTime.Today, System.DateTime.Today);

            AddResponse(resp, _currentDataResponse);
            _timeFilter.RefreshGraphic();
            // Requires at least one tab; the CurrentTab setter runs its full switch logic here.
            CurrentTab = _tabs[0];
        }

        public void OpenClassSelector()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            AnimatedWindow window = UnitySingleton<App>.Instance.WindowManager.WindowClassSelector;

            DashboardClassSelector selector = UnitySingleton<App>.Instance.WindowManager.ShowWindow(window, true).GetComponent<DashboardClassSelector>();

            UserDashboardDataResponse data = _responsesByPackageId[_currentDataResponse];

            List<string> classesNames = new List<string>();

            foreach (UserDashboardDataResponse.DashboardClass dashboardClass in data.classes.Values)
            {
                classesNames.Add(dashboardClass.name);
            }

            // The current class is preselected, which requires the response's class id to be a key
            // in its classes.
            selector.Init(data.classes[data.classId].name, classesNames.ToArray(), (c) =>
            {
                // Maps the chosen name back to an id: duplicate names resolve to the first match,
                // and an unknown name gives a null id. Update sends the request on the next frame.
                selectedClassID = data.classes.FirstOrDefault(x => x.Value.name == c).Key;

                Debug.Log("DashboardRoot --->>> New selectedClassID = " + selectedClassID);

                _needUpdateClasses = true;
            });
        }

        public void OpenPackageSelector()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            var window = UnitySingleton<App>.Instance.WindowManager.WindowPackageSelector;
            var selector = UnitySingleton<App>.Instance.WindowManager.ShowWindow(window, true).GetComponent<PackageSelector>();

            selector.Init(selectedPackageID, (packageId) =>
            {
                AnalyticsService.PackageFilterChangeEvent(packageId);
                selectedPackageID = packageId;
                _needUpdatePackages = true;
                // The active tab shows its waiting state at once while Update fetches the new
                // package's data.
                CurrentTab.PrepareToWaitResponse();
            });
        }

        private void Update()
        {
            if (_needUpdatePackages || _needUpdateClasses)
            {
                // Both flags are cleared before the coroutine starts, so one change, or both
                // together, sends one request.
                _needUpdatePackages = false;
                _needUpdateClasses = false;
                StartCoroutine(GetResponse(resp => ReInitActiveTab(resp)));
            }
        }

        public void LockTimeFilter()
        {
            _timeFilter.Lock();
        }

        public void UnlockTimeFilter()
        {
            _timeFilter.Unlock();
        }

        public void ReInitActiveTab(UserDashboardDataResponse resp)
        {
            // Reads the cache rather than resp; both refer to the same response because
            // GetResponse stores it and sets the key before calling back.
            CurrentTab.Init(_responsesByPackageId[_currentDataResponse]);
        }

        public string GetActivePackageName()
        {
            string packageName = LocalizationManager.GetString(ALL_SELECTED);
            if (!selectedPackageID.Equals("all"))
            {
                MapPackageModel model = UnitySingleton<App>.Instance.MapModel.GetPackage(selectedPackageID);
                // The package model's Name is used as a localization key.
                packageName = LocalizationManager.GetString(model.Name);
            }

            return packageName;
        }

        public void AddResponse(UserDashboardDataResponse resp, string key)
        {
            if (_responsesByPackageId.ContainsKey(key))
            {
                // A repeated key replaces the cached response instead of throwing.
                _responsesByPackageId[key] = resp;
                Debug.Log("Already have " + key + " response. Updating.");
            }
            else
            {
                _responsesByPackageId.Add(key, resp);
            }
        }

        public IEnumerator GetResponse(Action<UserDashboardDataResponse> callback, DateTime? dateStart = null, DateTime? dateEnd = null)
        {
            // The ids are copied at the start so a selector change during loading cannot mix
            // filters inside one key.
            string packageId = selectedPackageID;
            string classId = selectedClassID;

            // The time filter's range is used only when neither date is given; a single given date
            // is passed on as it is.
            if (!dateStart.HasValue && !dateEnd.HasValue)
            {
                dateStart = _timeFilter.GetCurrentTime(out dateEnd);
            }

            string key = CreateKey(classId, dateStart, dateEnd, packageId);

            if (_responsesByPackageId.ContainsKey(key))
            {
                _currentDataResponse = key;
                // On a cache hit the callback runs synchronously and the coroutine ends without
                // yielding.
                callback(_responsesByPackageId[key]);
            }
            else
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
                UserDashboardDataReceiver receiver = new UserDashboardDataReceiver(
                    dateStart,
                    dateEnd,
                    packageId,
                    classId);

                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(
                    AppDataProvider.Load(new List<IReceiver> { receiver }, DataLoadingType.Async, (b) =>
                    {
                        // The spinner is hidden and the result is cached whatever the load's
                        // boolean result is.
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        AddResponse(receiver.RequestResult, key);
                        _currentDataResponse = key;
                        callback(receiver.RequestResult);
                    }));
            }
        }

        /// <summary>
        /// Builds the text from days in orange, hours in pink and minutes in green, skipping zero
        /// parts and ignoring seconds, e.g. 1 day 2 h 30 min gives three coloured parts separated
        /// by SPACE. Under a minute gives an empty string. With isShortMin false, the long minute
        /// label is used only when minutes are the only part.
        /// </summary>
        public static string FormattedColorDate(TimeSpan time, bool isShortMin = true)
        {
            string formattedTime = string.Empty;

            if (time.Days > 0)
            {
                formattedTime = formattedTime + OPEN_ORANGE + time.Days + SPACE + LocalizationManager.GetString("talkingPetsUI", TIME_D) + TEXT_COLOR_CLOSED_TAG;
            }

            if (time.Hours > 0)
            {
                if (!string.IsNullOrEmpty(formattedTime))
                {
                    formattedTime = formattedTime + SPACE;
                }

                formattedTime = formattedTime + OPEN_PINK + time.Hours + SPACE + LocalizationManager.GetString("talkingPetsUI", TIME_H) + TEXT_COLOR_CLOSED_TAG;
            }

            if (time.Minutes > 0)
            {
                if (!string.IsNullOrEmpty(formattedTime))
                {
                    formattedTime = formattedTime + SPACE;
                }

                string minutesKey = LocalizationManager.GetString("talkingPetsUI", TIME_M);

                if (!isShortMin && string.IsNullOrEmpty(formattedTime))
                {
                    minutesKey = LocalizationManager.GetString("talkingPetsUI", TIME_MIN);
                }

                formattedTime = formattedTime + OPEN_GREEN + time.Minutes + SPACE + minutesKey + TEXT_COLOR_CLOSED_TAG;
            }

            return formattedTime;
        }

        /// <summary>
        /// Same rules as FormattedColorDate without the colour tags, e.g. 45 minutes with
        /// isShortMin false uses the long minute label.
        /// </summary>
        public static string FormattedDate(TimeSpan time, bool isShortMin = true)
        {
            string formattedTime = string.Empty;

            if (time.Days > 0)
            {
                formattedTime = formattedTime + time.Days + SPACE + LocalizationManager.GetString("talkingPetsUI", TIME_D);
            }

            if (time.Hours > 0)
            {
                if (!string.IsNullOrEmpty(formattedTime))
                {
                    formattedTime = formattedTime + SPACE;
                }

                formattedTime = formattedTime + time.Hours + SPACE + LocalizationManager.GetString("talkingPetsUI", TIME_H);
            }

            if (time.Minutes > 0)
            {
                if (!string.IsNullOrEmpty(formattedTime))
                {
                    formattedTime = formattedTime + SPACE;
                }

                string minutesKey = LocalizationManager.GetString("talkingPetsUI", TIME_M);

                if (!isShortMin && string.IsNullOrEmpty(formattedTime))
                {
                    minutesKey = LocalizationManager.GetString("talkingPetsUI", TIME_MIN);
                }

                formattedTime = formattedTime + time.Minutes + SPACE + minutesKey;
            }

            return formattedTime;
        }

        public static float CheckNotZero(double val)
        {
            // Any value whose magnitude is below 0.01 becomes +0.01, e.g. 0 or -0.005, so callers
            // can divide by the result.
            return System.Math.Abs(val) < 0.01f ? 0.01f : (float) val;
        }

        private string CreateKey(string classId, DateTime? dateStart, DateTime? dateEnd, string packageId = "all")
        {
            // Dates are added only when both are present and use day precision, so two times on
            // the same day share a key, e.g. "all_all_dd.MM.yyyy_dd.MM.yyyy".
            string key = classId + "_" + packageId;
            if (dateStart.HasValue && dateEnd.HasValue)
            {
                key = key + "_" + dateStart.Value.ToString("dd.MM.yyyy") + "_" + dateEnd.Value.ToString("dd.MM.yyyy");
            }

            return key;
        }
    }
}
