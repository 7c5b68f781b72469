/*
 * Drives the dashboard's date filter, which offers a strip of day buttons for the current week, a
 * whole-week summary button, and a custom range chosen in a date-selector window. Each choice
 * stores start and end dates and starts a DashboardRoot.GetResponse coroutine, whose result goes
 * to ReInitActiveTab. _isWeeklyState switches between the day strip and the range view,
 * _isActiveSummary marks the whole week as selected, and selectedDate holds the last single day.
 * The selector callback only records a custom range; its request is sent from OnEnable the next
 * time this component is enabled.
 */
using System;
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.Common.GamepadNavigation;
using Dramevio.Common.Dashboard;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class DashboardTimeFilter : MonoBehaviour
    {
        [SerializeField] private DashboardRoot _dashboardRoot;
        /// <summary>
        /// Holds the day buttons in display order, starting with the configured first day of the
        /// week. SetDays fills them by index from the week start through to the end of the list.
        /// </summary>
        [SerializeField] private List<DashboardTimeFilterDay> _days;
        [SerializeField] private Image _summaryButton;
        [SerializeField] private Sprite _normalSummaryButtonSprite; 
        [SerializeField] private Sprite _largeSummaryButtonSprite;
        /// <summary>
        /// Holds the short day-name keys with Monday first. RefreshGraphic moves Sunday to the
        /// front once when the week starts on Sunday. SetDays picks a key by the same index it uses
        /// for _days.
        /// </summary>
        private List<string> daysLocalizationKeys = new List<string>() { "days_short_mon", "days_short_tue", "days_short_wed", "days_short_thu", "days_short_fri", "days_short_sat", "days_short_sun" };
        private DateTime selectedDate = DateTime.Today;
        /// <summary>
        /// True shows the week strip, and false shows the custom range dates.
        /// </summary>
        private bool _isWeeklyState = true;
        [SerializeField] private Toggle _weeklyButton;
        [SerializeField] private Toggle _customRangeButton;
        [SerializeField] private GameObject _calendarRoot;
        [SerializeField] private GameObject _rangeRoot;
        [SerializeField] private GameObject _toggleRoot;
        [SerializeField] private GameObject _allTimeRoot; 
        [SerializeField] private Color _normalTextColor = Color.white;
        [SerializeField] private Color _largeTextColor = Color.white;
        [SerializeField] private Color _normalCheckColor = Color.white;
        [SerializeField] private Color _largeCheckColor = Color.white;
        [SerializeField] private Sprite _normalDaySprite;
        [SerializeField] private Sprite _largeDaySprite;
        [SerializeField] private Sprite _normalDotSprite;
        [SerializeField] private Sprite _largeDotSprite;
        [SerializeField] private Button _customRangeBack;
        [SerializeField] private Text _startDateInRange;
        [SerializeField] private Text _endDateInRange;
        /// <summary>
        /// Holds the date range for the next request. A single day sets both ends to that day,
        /// while the summary covers the first day of the week through six days later.
        /// </summary>
        private DateTime? _rangeStartDate = null;
        private DateTime? _rangeEndDate = null;
        private const float NORMAL_NUMBER_SIZE = 1f;
        private const float LARGE_NUMBER_SIZE = 1.2f;
        /// <summary>
        /// True when the whole week is selected rather than one day. In that case every elapsed day
        /// shows its check mark.
        /// </summary>
        private bool _isActiveSummary = false;
        /// <summary>
        /// Set when a custom range is picked and consumed by OnEnable.
        /// </summary>
        private bool _isNeedReinitialize = false;


        /// <summary>
        /// Returns the stored start date and passes the end date out. Both are null until a day,
        /// the week or a range has been selected.
        /// </summary>
        public DateTime? GetCurrentTime(out DateTime? endDate)
        {
            endDate = _rangeEndDate;
            DateTime? currentStartDate = _rangeStartDate;
            return currentStartDate;
        }

        /// <summary>
        /// Lays out the current week. Days from the week start up to yesterday get normal or large
        /// graphics, today also gets its dot, and later days are disabled. With Monday first and
        /// today a Wednesday, indices 0 and 1 go through the loop, index 2 is today, and indices 3
        /// to 6 are disabled. The loop stops only on reaching today, so the week start must fall on
        /// or before today and within the length of _days.
        /// </summary>
        public void SetDays()
        {
            DateTime currentDay = DateTimeExtensions.StartOfWeek(System.DateTime.Now, AppSettings.Instance.UserSettings.FirstDayOfWeek);
            if (_isActiveSummary)
            {
                SetLargeSummaryButton();
            }
            else
            {
                SetNormalSummaryButton();
            }

            var counter = 0;
            var isLarge = false;
            while (currentDay.Date != System.DateTime.Today)
            {
                _days[counter].DateTime = currentDay;
                _days[counter].SetDayNumber(currentDay.Day, daysLocalizationKeys[counter]);
                // The check mark follows isLarge. In summary mode every elapsed day gets one;
                // otherwise only the selected day does, and that day is also drawn large.
                isLarge = _isActiveSummary ? true : _days[counter].DateTime == selectedDate;
                if (!_isActiveSummary && _days[counter].DateTime == selectedDate)
                {
                    SetLargeState(_days[counter], false, isLarge);
                }
                else
                {
                    SetNormalState(_days[counter], false, isLarge);
                }
                // Copied on each iteration so that each listener keeps its own date instead of
                // capturing the advancing loop variable.
                DateTime dateTemp = currentDay;
                // Clearing listeners first keeps repeated SetDays calls from stacking click
                // handlers.
                _days[counter].GetComponent<Button>().onClick.RemoveAllListeners();
                _days[counter].GetComponent<Button>().onClick.AddListener(() => OnDaySelected(dateTemp));
                counter++;
                currentDay = currentDay.AddDays(1);
            }
            // Current day
            _days[counter].DateTime = currentDay;
            _days[counter].SetDayNumber(currentDay.Day, daysLocalizationKeys[counter]);
            isLarge = _isActiveSummary ? true : _days[counter].DateTime == selectedDate;
            if (!_isActiveSummary && _days[counter].DateTime == selectedDate)
            {
                SetLargeState(_days[counter], true, isLarge);
            }
            else
            {
                SetNormalState(_days[counter], true, isLarge);
            }
            DateTime dateTemp1 = currentDay;
            _days[counter].GetComponent<Button>().onClick.RemoveAllListeners();
            _days[counter].GetComponent<Button>().onClick.AddListener(() => OnDaySelected(dateTemp1));
            counter++;
            currentDay = currentDay.AddDays(1);
            // Else
            for (int i = counter; i < _days.Count; i++)
            {
                // counter and i advance together here, so both indices refer to the same button.
                _days[counter].DateTime = currentDay;
                _days[counter].SetDayNumber(currentDay.Day, daysLocalizationKeys[counter]);
                SetDisableState(_days[i]);
                counter++;
                currentDay = currentDay.AddDays(1);
            }
        }

        /// <summary>
        /// Applies _isWeeklyState. The active mode's toggle is made non-interactable, both for
        /// Unity UI and for pad navigation, and the matching root is shown. It also restores the
        /// toggle root and hides the all-time root that Lock shows.
        /// </summary>
        public void RefreshGraphic()
        {
            _weeklyButton.GetComponent<PadNavigationElement>().IsInteractable = !_isWeeklyState;
            _weeklyButton.interactable = !_isWeeklyState;
            _customRangeButton.GetComponent<PadNavigationElement>().IsInteractable = _isWeeklyState;
            _customRangeButton.interactable = _isWeeklyState;
            _calendarRoot.gameObject.SetActive(_isWeeklyState);
            _rangeRoot.gameObject.SetActive(!_isWeeklyState);
            _toggleRoot.SetActive(true);
            _allTimeRoot.SetActive(false);
            if (_isWeeklyState)
            {
                // Checking the first key ensures the Sunday rotation happens only once, however
                // often this method runs.
                if (AppSettings.Instance.UserSettings.FirstDayOfWeek == DayOfWeek.Sunday && daysLocalizationKeys[0] != "days_short_sun")
                {
                    string temp = daysLocalizationKeys[daysLocalizationKeys.Count - 1];
                    daysLocalizationKeys.RemoveAt(daysLocalizationKeys.Count - 1);
                    daysLocalizationKeys.Insert(0, temp);
                }
                SetDays();
            }
            else
            {
                // The range dates appear, in day.month.year form, only when both ends are set.
                if (_rangeStartDate != null && _rangeEndDate != null)
                {
                    _startDateInRange.text = _rangeStartDate.Value.Date.ToString("dd.MM.yyyy");
                    _endDateInRange.text = _rangeEndDate.Value.Date.ToString("dd.MM.yyyy");
                    _customRangeBack.enabled = true;
                }
             }
        }
    
        /// <summary>
        /// Selects the whole current week. The request covers seven days, from the week's first day
        /// through six days later, no matter which day today is.
        /// </summary>
        public void OnSummaryWeeklyButton()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            _isActiveSummary = true;
            SetDays();
            RefreshGraphic();
            DateTime firstDay = DateTimeExtensions.StartOfWeek(System.DateTime.Now, AppSettings.Instance.UserSettings.FirstDayOfWeek);
            DateTime lastDay = firstDay.AddDays(6);
            _rangeStartDate = firstDay;
            _rangeEndDate = lastDay;
            StartCoroutine(_dashboardRoot.GetResponse(resp => { _dashboardRoot.ReInitActiveTab(resp); }, firstDay, lastDay));
        }

        /// <summary>
        /// Toggle callbacks also fire with false when a toggle is deselected, and only the
        /// switch-on case acts. Returning to weekly mode requests either the whole week again or
        /// the last selected day, depending on _isActiveSummary.
        /// </summary>
        public void OnWeeklyButton(bool isOn)
        {
            if (isOn)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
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

        /// <summary>
        /// Opens the date-selector window, passing today and OnDateSelecSuccess as its callback,
        /// through which the chosen range comes back.
        /// </summary>
        public void OnCustomRangeButton(bool isOn)
        {
            if (isOn)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                var dateSelector = UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowDateSelector);
                dateSelector.gameObject.GetComponent<DateSelector>().InitNotSelected(DateTime.Today, OnDateSelecSuccess);
            }
        }

        /// <summary>
        /// Swaps the filter controls for the all-time view. Unlock shows everything again, and its
        /// RefreshGraphic call then hides whichever of the calendar or range roots does not match
        /// the current mode.
        /// </summary>
        public void Lock()
        {
            _calendarRoot.gameObject.SetActive(false);
            _rangeRoot.gameObject.SetActive(false);
            _toggleRoot.SetActive(false);
            _allTimeRoot.SetActive(true);
        }

        public void Unlock()
        {
            _calendarRoot.gameObject.SetActive(true);
            _rangeRoot.gameObject.SetActive(true);
            _toggleRoot.SetActive(true);
            _allTimeRoot.SetActive(false);
            RefreshGraphic();
        }

        /// <summary>
        /// Draws days after today with the normal look, with no dot or check. It passes false in
        /// the third argument, where the other two states pass true.
        /// </summary>
        private void SetDisableState(DashboardTimeFilterDay day)
        {
            day.SetGraphic(NORMAL_NUMBER_SIZE, _normalTextColor, false, _normalDaySprite, _normalDotSprite, _normalCheckColor, false, false);
        }

        private void SetNormalState(DashboardTimeFilterDay day, bool dotEnable = false, bool checkEnable = false)
        {
            day.SetGraphic(NORMAL_NUMBER_SIZE, _normalTextColor, true, _normalDaySprite, _normalDotSprite, _normalCheckColor, dotEnable, checkEnable);
        }

        private void SetLargeState(DashboardTimeFilterDay day, bool dotEnable = false, bool checkEnable = false)
        {
            day.SetGraphic(LARGE_NUMBER_SIZE, _largeTextColor, true, _largeDaySprite, _largeDotSprite, _largeCheckColor, dotEnable, checkEnable);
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
        /// Treats a single day as a one-day range, so start and end are both the chosen date.
        /// Clearing _isActiveSummary makes SetDays draw only this day large.
        /// </summary>
        private void OnDaySelected(DateTime date)
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            _isActiveSummary = false;
            selectedDate = date;
            RefreshGraphic();
            _rangeEndDate = date;
            _rangeStartDate = date;
            StartCoroutine(_dashboardRoot.GetResponse(resp => { _dashboardRoot.ReInitActiveTab(resp);}, date, date));
        }

        /// <summary>
        /// Sends the deferred custom-range request. The flag is cleared first, so each selection
        /// triggers only one request.
        /// </summary>
        private void OnEnable()
        {
            if (_isNeedReinitialize)
            {
                _isNeedReinitialize = false;
                StartCoroutine(_dashboardRoot.GetResponse(d => { _dashboardRoot.ReInitActiveTab(d); }, _rangeStartDate, _rangeEndDate));
                RefreshGraphic();
            }
        }

        /// <summary>
        /// Only records the range and switches to range mode. No request or redraw happens until
        /// OnEnable.
        /// </summary>
        private void OnDateSelecSuccess(DateTime? dateStart, DateTime? dateEnd)
        {
            _isWeeklyState = false;
            _rangeStartDate = dateStart;
            _rangeEndDate = dateEnd;
            _isNeedReinitialize = true;
        }

    }

    /// <summary>
    /// Parses the four speaking-quality counts of one difficulty level and each count's share of
    /// the total. The shares are truncated, so they can sum to less than 100: counts of 1, 1, 1 and
    /// 0 give 33, 33, 33 and 0.
    /// </summary>
    internal class SpeakingDifficultyData
    {
        public int goodValue;
        public int goodPercent;
        
        public int moderateValue;
        public int moderatePercent;
        
        public int fairValue;
        public int fairPercent;
        
        public int poorValue;
        public int poorPercent;
        
        public int summ;

        public SpeakingDifficultyData(UserDashboardDataResponse.DashboardData.ASR.Difficulty difficulty)
        {
            // If any count is missing, or all counts sum to zero, every value or percentage stays
            // 0. The counts are parsed with int.Parse.
            if (difficulty != null && difficulty.good != null && difficulty.fair != null && difficulty.moderate != null && difficulty.poor != null)
            {
                goodValue = int.Parse(difficulty.good);
                moderateValue = int.Parse(difficulty.moderate);
                fairValue = int.Parse(difficulty.fair);
                poorValue = int.Parse(difficulty.poor);

                summ = goodValue + moderateValue + fairValue + poorValue;

                if (summ != 0)
                {
                    goodPercent = (int)((float)goodValue / (float)summ * 100);
                    moderatePercent = (int)((float)moderateValue / (float)summ * 100);
                    fairPercent = (int)((float)fairValue / (float)summ * 100);
                    poorPercent = (int)((float)poorValue / (float)summ * 100);
                }
            }
        }

        /// <summary>
        /// Counts the categories whose share is above zero, so the example above gives 3. A small
        /// nonzero count can truncate to 0 percent and be left out, such as 1 out of 200.
        /// </summary>
        public byte NaNPercentCount
        {
            get
            {
                byte amount = 0;
                if (goodPercent > 0) amount++;
                if (moderatePercent > 0) amount++;
                if (fairPercent > 0) amount++;
                if (poorPercent > 0) amount++;

                return amount;
            }
        }
    }
}
