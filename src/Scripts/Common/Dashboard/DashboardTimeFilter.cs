/*
 * Drives the dashboard date filter: it draws a strip of day cells for the current week and lets
 * the user pick one day, the whole week (summary) or a custom range from a date-selector window.
 * For each choice it asks DashboardRoot for data over those dates and passes the response to
 * ReInitActiveTab. _isWeeklyState switches between the week calendar and the range display, and
 * _isActiveSummary switches between whole week and single day. Click handlers update this state
 * and then call RefreshGraphic, which redraws through SetDays. A chosen custom range only flags a
 * reload, which runs on the next OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.PreSchool;
using Dramevio.Core;
using UnityEngine.SceneManagement;

namespace Dramevio.Common.Dashboard
{
    public class DashboardTimeFilter : MonoBehaviour
    {
        #region Variables for configure
        [SerializeField]
        private DashboardRoot _dashboardRoot;

        [SerializeField]
        private List<DashboardTimeFilterDay> _days;

        [SerializeField]
        private Color _normalTextColor = Color.white;

        [SerializeField]
        private Color _largeTextColor = Color.white;

        [SerializeField]
        private Color _normalCheckColor = Color.white;

        [SerializeField]
        private Color _largeCheckColor = Color.white;

        [SerializeField]
        private Image _summaryButton;

        [SerializeField]
        private Sprite _normalSummaryButtonSprite;

        [SerializeField]
        private Sprite _largeSummaryButtonSprite;

        [SerializeField]
        private Toggle _weeklyButton;

        [SerializeField]
        private Toggle _customRangeButton;

        [SerializeField]
        private GameObject _calendarRoot;

        [SerializeField]
        private GameObject _rangeRoot;

        [SerializeField]
        private GameObject _toggleRoot;

        [SerializeField]
        private GameObject _allTimeRoot;

        [SerializeField]
        private Sprite _normalDaySprite;

        [SerializeField]
        private Sprite _largeDaySprite;

        [SerializeField]
        private Sprite _normalDotSprite;

        [SerializeField]
        private Sprite _largeDotSprite;

        [SerializeField]
        private Button _customRangeBack;

        [SerializeField]
        private Text _startDateInRange;

        [SerializeField]
        private Text _endDateInRange;
        #endregion

        #region Public
        /// <summary>
        /// Returns the start of the last requested period and puts its end in endDate. Both are
        /// null until a day, week or range has been chosen, and a single-day choice gives equal
        /// start and end.
        /// </summary>
        public DateTime? GetCurrentTime(out DateTime? endDate)
        {
            endDate = _rangeEndDate;
            return _rangeStartDate;
        }

        /// <summary>
        /// Fills the cells from the configured first day of the week. Days before today are
        /// clickable, today is clickable and shows its dot, and later days are disabled. In summary
        /// mode every past and present day gets a check; otherwise only the cell equal to
        /// selectedDate gets the check and the large style. One counter indexes both _days and
        /// daysLocalizationKeys, so _days must have no more than seven entries and enough to reach
        /// today.
        /// </summary>
        public void SetDays()
        {
            DateTime firstDateInWeek = DateTime.Now.StartOfWeek(AppSettings.Instance.UserSettings.FirstDayOfWeek);

            if(_isActiveSummary)
            {
                SetLargeSummaryButton();
            }
            else
            {
                SetNormalSummaryButton();
            }

            int dayIndexer = 0;
            bool checkEnable = false;

            while (firstDateInWeek.Date != DateTime.Today)
            {
                _days[dayIndexer].DateTime = firstDateInWeek;
                _days[dayIndexer].SetDayNumber(firstDateInWeek.Day, daysLocalizationKeys[dayIndexer]);

                checkEnable = _isActiveSummary || _days[dayIndexer].DateTime == selectedDate;

                if(!_isActiveSummary && _days[dayIndexer].DateTime == selectedDate)
                {
                    SetLargeState(_days[dayIndexer], false, checkEnable);
                }
                else
                {
                    SetNormalState(_days[dayIndexer], false, checkEnable);
                }

                // Copied into a variable declared inside the loop body so each listener captures
                // its own date rather than firstDateInWeek, which holds the day after the last
                // cell once SetDays finishes.
                DateTime dateTemp = firstDateInWeek;
                // Cleared first because SetDays runs on every refresh and would otherwise stack
                // duplicate handlers on the same button.
                _days[dayIndexer].GetComponent<Button>().onClick.RemoveAllListeners();
                _days[dayIndexer].GetComponent<Button>().onClick.AddListener(() => OnDaySelected(dateTemp));

                // 1) Next day.
                dayIndexer += 1;
                // 2) Next date.
                firstDateInWeek = firstDateInWeek.AddDays(1);
            }

            // SET PRESENT DAY.
            _days[dayIndexer].DateTime = firstDateInWeek;
            _days[dayIndexer].SetDayNumber(firstDateInWeek.Day, daysLocalizationKeys[dayIndexer]);

            checkEnable = _isActiveSummary || _days[dayIndexer].DateTime == selectedDate;
            if (!_isActiveSummary && _days[dayIndexer].DateTime == selectedDate)
            {
                SetLargeState(_days[dayIndexer], true, checkEnable);
            }
            else
            {
                SetNormalState(_days[dayIndexer], true, checkEnable);
            }

            DateTime dateTemp2 = firstDateInWeek;
            _days[dayIndexer].GetComponent<Button>().onClick.RemoveAllListeners();
            _days[dayIndexer].GetComponent<Button>().onClick.AddListener(() => OnDaySelected(dateTemp2));
            // 1) Next day.
            dayIndexer += 1;
            // 2) Next date.
            firstDateInWeek = firstDateInWeek.AddDays(1);

            // Remaining cells are future days: they still show their number and name but are made
            // non-interactive and get no new click handler.
            while(dayIndexer < _days.Count)
            {
                _days[dayIndexer].DateTime = firstDateInWeek;
                _days[dayIndexer].SetDayNumber(firstDateInWeek.Day, daysLocalizationKeys[dayIndexer]);
                SetDisableState(_days[dayIndexer]);
                // 1) Next day.
                dayIndexer += 1;
                // 2) Next date.
                firstDateInWeek = firstDateInWeek.AddDays(1);
            }
        }

        /// <summary>
        /// Обновить кнопки в зависимости от состояния.
        /// </summary>
        public void RefreshGraphic()
        {
            // In weekly mode the weekly toggle is locked and the custom-range toggle is available;
            // range mode reverses this. Only one of the calendar and range panels is shown.
            _weeklyButton.interactable = !_isWeeklyState;
            _customRangeButton.interactable = _isWeeklyState;
            _calendarRoot.gameObject.SetActive(_isWeeklyState);
            _rangeRoot.gameObject.SetActive(!_isWeeklyState);
            _toggleRoot.SetActive(true);
            _allTimeRoot.SetActive(false);

            if(_isWeeklyState)
            {
                // Корректные названия дней недели.
                if (AppSettings.Instance.UserSettings.FirstDayOfWeek == DayOfWeek.Sunday
                    && daysLocalizationKeys[daysLocalizationKeys.Count - 1] == "days_short_sun")
                {
                    string value = daysLocalizationKeys[daysLocalizationKeys.Count - 1];
                    daysLocalizationKeys.RemoveAt(daysLocalizationKeys.Count - 1);
                    daysLocalizationKeys.Insert(0, value);
                }

                SetDays();
            }
            else if(!_isWeeklyState && _rangeStartDate.HasValue && _rangeEndDate.HasValue)
            {
                _startDateInRange.text = _rangeStartDate.Value.Date.ToString("dd.MM.yyyy");
                _endDateInRange.text = _rangeEndDate.Value.Date.ToString("dd.MM.yyyy");
                _customRangeBack.enabled = true;
            }
        }
        #endregion

        #region Clicks
        /// <summary>
        /// Selects the whole current week, from the week start to six days later, e.g. a Monday the
        /// 3rd gives the 3rd to the 9th. The dates are stored so that GetCurrentTime and OnEnable
        /// reuse this period.
        /// </summary>
        public void OnSummaryWeeklyButton()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            _isActiveSummary = true;
            SetDays();
            RefreshGraphic();
            DateTime fromDate = DateTime.Now.StartOfWeek(AppSettings.Instance.UserSettings.FirstDayOfWeek);
            DateTime toDate = fromDate.AddDays(6);
            AnalyticsService.DateFilterChangeEvent("Weekly", fromDate, toDate);
            _rangeStartDate = fromDate;
            _rangeEndDate = toDate;
            StartCoroutine(_dashboardRoot.GetResponse(
                (UserDashboardDataResponse resp) =>
                {
                    _dashboardRoot.ReInitActiveTab(resp);
                }, 
                fromDate, toDate));
        }

        /// <summary>
        /// Toggle events also fire with false for the toggle being switched off, so only the true
        /// case acts. Returning to weekly mode restores the whole week if summary was active,
        /// otherwise the last selected day.
        /// </summary>
        public void OnWeeklyButton(bool isOn)
        {
            if(isOn)
            {
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                _isWeeklyState = true;
                if (_isActiveSummary)
                {
                    OnSummaryWeeklyButton();
                }
                else
                {
                    OnDaySelected(selectedDate);
                }
            }
        }

        public void OnCustomRangeButton(bool isOn)
        {
            if(isOn)
            {
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                var window = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowDateSelector, true);
                window.gameObject.GetComponent<DateSelector>().InitNotSelected(DateTime.Today, OnDateSelectSuccess);
            }
        }

        /// <summary>
        /// Включить режим с графиком за все время.
        /// </summary>
        public void Lock()
        {
            // Shows only the all-time block. The state flags are left unchanged, so Unlock can
            // restore the previous mode.
            _calendarRoot.gameObject.SetActive(false);
            _rangeRoot.gameObject.SetActive(false);
            _toggleRoot.SetActive(false);
            _allTimeRoot.SetActive(true);
        }

        /// <summary>
        /// Включить обычный режим.
        /// </summary>
        public void Unlock()
        {
            // Turns both panels on, then RefreshGraphic hides the one that does not match
            // _isWeeklyState and redraws the days.
            _calendarRoot.gameObject.SetActive(true);
            _rangeRoot.gameObject.SetActive(true);
            _toggleRoot.SetActive(true);
            _allTimeRoot.SetActive(false);
            RefreshGraphic();
        }

        #endregion

        #region Private
        private void SetDisableState(DashboardTimeFilterDay day)
        {
            day.SetGraphic(1, _normalTextColor, false, _normalDaySprite, _normalDotSprite, _normalCheckColor);
        }

        private void SetNormalState(DashboardTimeFilterDay day, bool dotEnable = false, bool checkEnable = false)
        {
            day.SetGraphic(1, _normalTextColor, true, _normalDaySprite, _normalDotSprite, _normalCheckColor, dotEnable, checkEnable);
        }

        private void SetLargeState(DashboardTimeFilterDay day, bool dotEnable = false, bool checkEnable = false)
        {
            day.SetGraphic(LARGE_NUMBER_SCALE, _largeTextColor, true, _largeDaySprite, _largeDotSprite, _largeCheckColor, dotEnable, checkEnable);
        }

        private void SetNormalSummaryButton()
        {
            _summaryButton.sprite = _normalSummaryButtonSprite;
        }

        private void SetLargeSummaryButton()
        {
            _summaryButton.sprite = _largeSummaryButtonSprite;
        }

        /// <summary>
        /// Short weekday name keys in Monday-first order. RefreshGraphic may rotate them to
        /// Sunday-first, and every later SetDays call uses the rotated list.
        /// </summary>
        private List<string> daysLocalizationKeys = new List<string>() { "days_short_mon", "days_short_tue", "days_short_wed", "days_short_thu", "days_short_fri", "days_short_sat", "days_short_sun" };

        /// <summary>
        /// Switches to single-day mode. selectedDate must be set before RefreshGraphic, because
        /// SetDays reads it to decide which cell is large and checked. The request's start and end
        /// are both the chosen date.
        /// </summary>
        private void OnDaySelected(DateTime date)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            _isActiveSummary = false;
            selectedDate = date;
            RefreshGraphic();
            _rangeEndDate = date;
            _rangeStartDate = date;
            AnalyticsService.DateFilterChangeEvent("Daily", date, date);
            StartCoroutine(_dashboardRoot.GetResponse(
                (UserDashboardDataResponse resp) =>
                {
                    _dashboardRoot.ReInitActiveTab(resp);
                }, 
                date, date));
        }

        /// <summary>
        /// Defaults to today, so returning to weekly mode before any day click highlights today's
        /// cell.
        /// </summary>
        private DateTime selectedDate = DateTime.Today;

        private bool _isWeeklyState = true;

        private DateTime? _rangeStartDate = null;

        private DateTime? _rangeEndDate = null;

        private const float NORMAL_NUMBER_SCALE = 1f;

        private const float LARGE_NUMBER_SCALE = 1.2f;

        private bool _isActiveSummary;

        /// <summary>
        /// Runs the reload deferred by OnDateSelectSuccess: it requests data for the stored range
        /// and draws the range labels. Otherwise enabling does nothing.
        /// </summary>
        private void OnEnable()
        {
            if (_isNeedReinitialize)
            {
                _isNeedReinitialize = false;
                StartCoroutine(_dashboardRoot.GetResponse((UserDashboardDataResponse d) =>
                {
                    _dashboardRoot.ReInitActiveTab(d);
                }, _rangeStartDate, _rangeEndDate));
                RefreshGraphic();
            }
        }

        /// <summary>
        /// Both dates are read with .Value, so a null start or end throws here. Nothing is redrawn
        /// or requested yet; leaving weekly mode and setting _isNeedReinitialize passes that work
        /// to the next OnEnable.
        /// </summary>
        private void OnDateSelectSuccess(DateTime? dateStart, DateTime? dateEnd)
        {
            AnalyticsService.DateFilterChangeEvent("Custom", dateStart.Value, dateEnd.Value);
            _isWeeklyState = false; 
            _rangeStartDate = dateStart;
            _rangeEndDate = dateEnd;
            _isNeedReinitialize = true;
        }

        private bool _isNeedReinitialize = false;
        #endregion
    }
}
