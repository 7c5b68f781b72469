/*
 * Shows a month calendar in which the user picks a start and end day, then hands both to a
 * callback. InitNotSelected or InitSelected stores the callback, the month to show and the
 * starting state, then calls RefreshCalendar. RefreshCalendar rebuilds every cell and the two date
 * labels from the shared fields (_currentSelectedMonthYear, _startDate, _endDate, _currentState).
 * Day clicks go to OnClick, which moves the state forward and redraws. The arrows shift the shown
 * month by one and redraw, and the confirm button passes the range to the callback and closes the
 * window.
 */
using JetBrains.Annotations;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Called on confirm with the chosen range; the confirm button is only visible in SelectedFinish,
/// where the shown code has set both values with start not after end.
/// </summary>
public delegate void OnDateSelectedHandler(DateTime? startDate, DateTime? endDate);

public class DateSelector : AnimatedWindow
{
    /// <summary>
    /// NotSelected means no day is picked and the next click sets the start; SelectedStart means
    /// the start is set and the next click sets the end; SelectedFinish means both are set and the
    /// next click begins a new range.
    /// </summary>
    private enum CurrentState
    {
        NotSelected,
        SelectedStart,
        SelectedFinish
    }

    //handler for received date
    private event OnDateSelectedHandler _onDateSelected;

    //general components
    [SerializeField] private Text _currentMonth;

    [Header("Days of week titles")]
    [SerializeField]
    private GridLayoutGroup _daysTitleGrid;

    /// <summary>
    /// Needs at least 7 entries; entry i is the title of column i, matching the rotation done in
    /// InitDaysLocalization.
    /// </summary>
    [SerializeField] private List<LocalizedText> _daysOfWeek;

    [Header("Calendar")]
    [SerializeField]
    private GridLayoutGroup _daysGrid;

    /// <summary>
    /// Cells in row order, 7 per row; RefreshCalendar indexes up to 6 rows (cell 41), so both lists
    /// need at least 42 entries and _dateTexts[i] must be the label of _dateItems[i].
    /// </summary>
    [SerializeField] private List<GameObject> _dateItems;
    [SerializeField] private List<GameObject> _dateTexts;

    [Header("Calendar bg images config")]
    [SerializeField]
    private Sprite _dayLocked;

    [SerializeField] private Sprite _dayNotSelected;
    [SerializeField] private Sprite _daySelected;
    [SerializeField] private Sprite _daySelectedInsideRange;
    [SerializeField] private Sprite _dayCurrent;
    [SerializeField] private Sprite _dayCurrentSelected;

    /// <summary>
    /// One of these three sizes is applied in RefreshCalendar, chosen by how many week rows the
    /// shown month needs.
    /// </summary>
    [Header("Calendar days size config")]
    [SerializeField]
    private Vector2 _buttonSizeFor4Weeks = Vector2.zero;

    [SerializeField] private Vector2 _buttonSizeFor5Weeks = Vector2.zero;
    [SerializeField] private Vector2 _buttonSizeFor6Weeks = Vector2.zero;

    [Header("Calendar text color config")]
    [SerializeField]
    private Color _dayDefaultTextColor = Color.white;

    [SerializeField] private Color _dayLockedTextColor = Color.white;
    [SerializeField] private Color _daySelectedTextColor = Color.white;

    [Header("Arrows")]
    [SerializeField]
    private Button _arrowLeft;

    [SerializeField] private Button _arrowRight;

    [Header("Selected date text controls")]
    [SerializeField]
    private Image _startDateBG;

    [SerializeField] private Text _startDateText;
    [SerializeField] private Image _endDateBG;
    [SerializeField] private Text _endDateText;

    [Header("Selected date bg images config")]
    [SerializeField]
    private Sprite _dateTextWithFrame;

    [SerializeField] private Sprite _dateTextWithoutFrame;

    [Header("Selected date text color config")]
    [SerializeField]
    private Color _dateTextActiveColor = Color.white;

    [SerializeField] private Color _dateTextInactiveColor = Color.white;

    [Header("")]
    [SerializeField]
    private Button _confirmButton;

    //private data
    private DateTime _currentSelectedMonthYear;
    /// <summary>
    /// Once both are set, _startDate is never after _endDate: InitSelected orders them and OnClick
    /// swaps them when needed.
    /// </summary>
    private DateTime? _startDate;
    private DateTime? _endDate;
    private CurrentState _currentState;

    //localization
    private List<string> daysLocalizationKeys = new List<string>
    {
        "days_short_monday",
        "days_short_tuesday",
        "days_short_wednesday",
        "days_short_thursday",
        "days_short_friday",
        "days_short_saturday",
        "days_short_sunday"
    };

    /// <summary>
    /// Listeners are added here once, so the arrows and confirm button are not wired until Unity
    /// has run Start.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _arrowLeft.onClick.AddListener(() => OnArrow(-1));
        _arrowRight.onClick.AddListener(() => OnArrow(1));

        _confirmButton.onClick.AddListener(OnConfirmButton);

        InitDaysLocalization();
    }

    /// <summary>
    /// Not selected dates, user want to set period for new subscription.
    /// </summary>
    /// <param name="activeMonth">Selected month and year.</param>
    /// <param name="OnFinish">Selection complete callback.</param>
    public void InitNotSelected(DateTime activeMonth, OnDateSelectedHandler OnFinish)
    {
        _onDateSelected = OnFinish;

        // Keeping day 1 stops month paging from drifting: starting from the 31st, AddMonths(1)
        // then AddMonths(-1) would land on the 28th or so, while day 1 always maps to day 1.
        _currentSelectedMonthYear = FirstDayOfMonth(activeMonth);
        _currentState = CurrentState.NotSelected;

        RefreshCalendar();
    }

    /// <summary>
    /// Selected dates, user want to change period of subscription
    /// </summary>
    /// <param name="startDateTime">Selected subscription start date.</param>
    /// <param name="endDateTime">Selected subscription end date.</param>
    /// <param name="OnFinish">Selection complete callback.</param>
    public void InitSelected(DateTime startDateTime, DateTime endDateTime, OnDateSelectedHandler OnFinish)
    {
        _onDateSelected = OnFinish;

        _currentSelectedMonthYear = FirstDayOfMonth(endDateTime);
        _currentState = CurrentState.SelectedFinish;

        // Orders the two values and drops the time part; for example a start on the 10th and an
        // end on the 2nd give a start on the 2nd and an end on the 10th.
        _startDate = startDateTime.Date < endDateTime.Date ? startDateTime.Date : endDateTime.Date;
        _endDate = endDateTime.Date > startDateTime.Date ? endDateTime.Date : startDateTime.Date;

        RefreshCalendar();
    }

    private void InitDaysLocalization()
    {
        // For a Sunday-first week, the last key (Sunday) moves to the front, so the list reads
        // Sunday through Saturday; the list belongs to this instance and Start runs once, so the
        // rotation happens once.
        if (AppSettings.Instance.UserSettings.FirstDayOfWeek == DayOfWeek.Sunday)
        {
            var lastElement = daysLocalizationKeys[daysLocalizationKeys.Count - 1];
            daysLocalizationKeys.RemoveAt(daysLocalizationKeys.Count - 1);
            daysLocalizationKeys.Insert(0, lastElement);
        }

        //Fill day titles
        for (int i = 0; i < 7; i++)
        {
            _daysOfWeek[i].SetLocalizationId(
                "talkingPetsUI",
                daysLocalizationKeys[i]);
        }
    }

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    private void RefreshCalendar()
    {
        // Invariant-culture abbreviations lowercased give keys such as "month_short_jan" for month
        // 1, whatever the device culture is.
        var monthLetters = CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(_currentSelectedMonthYear.Month).ToLower();

        //Set current calendar month
        _currentMonth.text = LocalizationManager.GetString("talkingPetsUI", "month_short_" + monthLetters) + " " + _currentSelectedMonthYear.Year;

        //Set selected dates
        switch (_currentState)
        {
            // The framed box marks the date the next click will fill: the start while nothing is
            // picked, the end after the first click, and neither once the range is complete.
            case CurrentState.NotSelected:
                _startDateText.text =
                    LocalizationManager.GetString(
                        "talkingPetsUI",
                        "date_selector_start_date");
                _endDateText.text =
                    LocalizationManager.GetString(
                        "talkingPetsUI",
                        "date_selector_end_date");

                _startDateText.color =
                    _dateTextInactiveColor;
                _endDateText.color =
                    _dateTextInactiveColor;

                _startDateBG.sprite =
                    _dateTextWithFrame;
                _endDateBG.sprite =
                    _dateTextWithoutFrame;

                _confirmButton.gameObject.SetActive(false);
                break;
            case CurrentState.SelectedStart:
                _startDateText.text =
                    _startDate.Value.ToString("dd.MM.yyyy");
                _endDateText.text =
                    LocalizationManager.GetString(
                        "talkingPetsUI",
                        "date_selector_end_date");

                _startDateText.color =
                    _dateTextActiveColor;
                _endDateText.color =
                    _dateTextInactiveColor;

                _startDateBG.sprite =
                    _dateTextWithoutFrame;
                _endDateBG.sprite =
                    _dateTextWithFrame;

                _confirmButton.gameObject.SetActive(false);
                break;
            case CurrentState.SelectedFinish:

                _startDateText.color =
                    _dateTextActiveColor;
                _endDateText.color =
                    _dateTextActiveColor;

                _startDateText.text =
                    _startDate.Value.ToString("dd.MM.yyyy");
                _endDateText.text =
                    _endDate.Value.ToString("dd.MM.yyyy");

                _startDateBG.sprite =
                    _dateTextWithoutFrame;
                _endDateBG.sprite =
                    _dateTextWithoutFrame;

                _confirmButton.gameObject.SetActive(true);
                break;
            default:
                // In the two selected states, .Value throws if the matching date is null, so the
                // states and dates must be set together, as the Init methods and OnClick do.
                throw new ArgumentOutOfRangeException("unexpected value for calendar state");
        }

        //Space from left
        int daysToSkip = AppSettings.Instance.UserSettings.FirstDayOfWeek == DayOfWeek.Sunday
            ? (int) FirstDayOfMonth(_currentSelectedMonthYear).DayOfWeek
            : ((int) FirstDayOfMonth(_currentSelectedMonthYear).DayOfWeek + 6) % 7;

        // daysToSkip is the number of blank cells before day 1. DayOfWeek runs from Sunday 0 to
        // Saturday 6, and the Monday-first formula shifts it by 6 mod 7. For a month starting on
        // Wednesday (3), that is 3 blanks for a Sunday-first week and 2 for a Monday-first week; a
        // month starting on Sunday gets 6 blanks for a Monday-first week.
        for (int i = 0; i < daysToSkip; i++)
        {
            _dateTexts[i].gameObject.SetActive(false);
            _dateItems[i].GetComponent<Button>().interactable = false;
            _dateItems[i].GetComponent<Image>().sprite = _dayLocked;
        }

        int daysInMonth = DateTime.DaysInMonth(_currentSelectedMonthYear.Year, _currentSelectedMonthYear.Month);

        for (int i = 0; i < daysInMonth; i++)
        {
            var currentDayNumber = i + 1;
            // Day n sits in cell n - 1 + daysToSkip; with 2 blanks, day 1 uses cell 2.
            var buttonGameObject = _dateItems[i + daysToSkip];

            buttonGameObject.SetActive(true);
            // Cells are reused on every refresh, so old listeners must go or a single tap would
            // run OnClick once per earlier refresh.
            buttonGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            // currentDayNumber is declared inside the loop, so each closure keeps its own day
            // number instead of the loop counter's final value.
            buttonGameObject.GetComponent<Button>().onClick.AddListener(() => OnClick(currentDayNumber));
            buttonGameObject.GetComponent<Button>().interactable = true;

            DateTime currentDate = new DateTime(
                _currentSelectedMonthYear.Year,
                _currentSelectedMonthYear.Month,
                currentDayNumber);

            // The checks run in priority order: today, then a range endpoint, then a day inside
            // the range, then past versus future. Today is never made non-interactable.
            if (currentDate.Date == DateTime.Today)
            {
                if (_startDate.HasValue && _startDate.Value.Date == currentDate.Date
                    || _endDate.HasValue && _endDate.Value.Date == currentDate.Date)
                {
                    buttonGameObject.GetComponent<Image>().sprite = _dayCurrentSelected;
                    _dateTexts[i + daysToSkip].GetComponent<Text>().color = _daySelectedTextColor;
                }
                else
                {
                    buttonGameObject.GetComponent<Image>().sprite = _dayCurrent;
                    _dateTexts[i + daysToSkip].GetComponent<Text>().color = _dayDefaultTextColor;
                }
            }
            else if (_startDate.HasValue && _startDate.Value.Date == currentDate.Date ||
                _endDate.HasValue && _endDate.Value.Date == currentDate.Date)
            {
                buttonGameObject.GetComponent<Image>().sprite = _daySelected;
                _dateTexts[i + daysToSkip].GetComponent<Text>().color = _daySelectedTextColor;
            }
            else if (_startDate.HasValue && _startDate.Value.Date <= currentDate.Date && _endDate.HasValue &&
                     _endDate.Value.Date >= currentDate.Date)
            {
                buttonGameObject.GetComponent<Image>().sprite = _daySelectedInsideRange;
                _dateTexts[i + daysToSkip].GetComponent<Text>().color = _daySelectedTextColor;
            }
            else
            {
                // Days before today stay clickable. Later days are locked unless they are an
                // endpoint or inside the range, and only InitSelected can put them there, since
                // clicks are limited to today and earlier.
                if (currentDate.Date < DateTime.Today)
                {
                    buttonGameObject.GetComponent<Image>().sprite = _dayNotSelected;
                    _dateTexts[i + daysToSkip].GetComponent<Text>().color = _dayDefaultTextColor;
                }
                else
                {
                    buttonGameObject.GetComponent<Button>().interactable = false;
                    buttonGameObject.GetComponent<Image>().sprite = _dayLocked;
                    _dateTexts[i + daysToSkip].GetComponent<Text>().color = _dayLockedTextColor;
                }
            }

            var currentDateTextGameObject = _dateTexts[i + daysToSkip];
            currentDateTextGameObject.SetActive(true);
            currentDateTextGameObject.GetComponent<Text>().text = (currentDayNumber).ToString();
        }

        //Space from right
        for (int i = daysToSkip + daysInMonth; i < _dateItems.Count; i++)
        {
            // Cells after the last day stay visible but blank, locked and not clickable, filling
            // out the final week row.
            _dateTexts[i].SetActive(false);
            _dateItems[i].SetActive(true);
            _dateItems[i].GetComponent<Button>().interactable = false;
            _dateItems[i].GetComponent<Image>().sprite = _dayLocked;
        }

        // Counts the week rows used. For example, 2 blanks plus 31 days is 33 cells, so ceil(33/7)
        // = 5; a 28-day month with no blanks gives 4; 6 blanks plus 31 days gives 37, so 6.
        var weeksOfCurrentMonth = (int) Math.Ceiling((daysToSkip + daysInMonth) / 7f);

        // Whole rows past the last used row are hidden; for a 4-row month this hides cells 28 to
        // 41.
        for (int i = weeksOfCurrentMonth; i < 6; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                _dateItems[i * 7 + j].SetActive(false);
            }
        }

        //Set date views size
        switch (weeksOfCurrentMonth)
        {
            // The title row takes the day cells' width so the weekday headers line up with the
            // columns, but it keeps its own height.
            case 4:
                _daysTitleGrid.cellSize = new Vector2(
                    _buttonSizeFor4Weeks.x,
                    _daysTitleGrid.cellSize.y);
                _daysGrid.cellSize = _buttonSizeFor4Weeks;
                break;
            case 5:
                _daysTitleGrid.cellSize = new Vector2(
                    _buttonSizeFor5Weeks.x,
                    _daysTitleGrid.cellSize.y);
                _daysGrid.cellSize = _buttonSizeFor5Weeks;
                break;
            case 6:
                _daysTitleGrid.cellSize = new Vector2(
                    _buttonSizeFor6Weeks.x,
                    _daysTitleGrid.cellSize.y);
                _daysGrid.cellSize = _buttonSizeFor6Weeks;
                break;
            default:
                // At least 28 days means at least 4 rows, and at most 6 blanks plus 31 days means
                // at most 6 rows, so this case should not occur with these inputs.
                throw new ArgumentOutOfRangeException("unexpected weeks in month");
        }

        //Set current month arrow position
        var currentDateMonthFrom = FirstDayOfMonth(DateTime.Now);
        // The right arrow is hidden when the shown month is the current month or later, so paging
        // forward stops at the current month; the left arrow is never hidden.
        if (_currentSelectedMonthYear.Date >= currentDateMonthFrom.Date)
        {
            _arrowRight.gameObject.SetActive(false);
        }
        else
        {
            _arrowRight.gameObject.SetActive(true);
        }
    }

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    private void OnClick(int buttonIndex)
    {
        App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

        switch (_currentState)
        {
            case CurrentState.NotSelected:
                _currentState = CurrentState.SelectedStart;
                _startDate = new DateTime(_currentSelectedMonthYear.Year, _currentSelectedMonthYear.Month, buttonIndex);
                break;
            case CurrentState.SelectedStart:
                var newClickedDate = new DateTime(
                    _currentSelectedMonthYear.Year,
                    _currentSelectedMonthYear.Month,
                    buttonIndex);
                _currentState = CurrentState.SelectedFinish;
                _endDate = newClickedDate.Date;

                // Picking the 15th and then the 3rd gives a start on the 3rd and an end on the
                // 15th; picking the same day twice gives a one-day range.
                if (_endDate.Value.Date < _startDate.Value.Date)
                {
                    var tempDate = _startDate.Value;

                    _startDate = _endDate;
                    _endDate = tempDate.Date;
                }

                break;
            case CurrentState.SelectedFinish:
                // A click after a full range starts a new range at the clicked day and clears the
                // end.
                _currentState = CurrentState.SelectedStart;
                _startDate = new DateTime(_currentSelectedMonthYear.Year, _currentSelectedMonthYear.Month, buttonIndex);
                _endDate = null;

                break;
            default:
                throw new ArgumentOutOfRangeException("unexpected value for calendar state");
        }

        RefreshCalendar();
    }

    private void OnArrow(int direction)
    {
        App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

        // Since the stored value is always day 1, adding plus or minus one month lands on day 1 of
        // the next or previous month.
        _currentSelectedMonthYear = _currentSelectedMonthYear.AddMonths(direction);

        RefreshCalendar();
    }

    private DateTime FirstDayOfMonth(DateTime date)
    {
        DateTime first = new DateTime(date.Year, date.Month, 1);

        return first;
    }

    private DateTime LastDayOfMonth(DateTime date)
    {
        // The first day of the next month minus one day; for a February in a leap year this gives
        // the 29th.
        DateTime last = FirstDayOfMonth(date).AddMonths(1).AddDays(-1);

        return last;
    }

    private void OnConfirmButton()
    {
        // Without a callback the button does nothing, and the window stays open.
        if (_onDateSelected != null)
        {
            _onDateSelected(_startDate, _endDate);

            //close this window automaticly
            App.Instance.WindowManager.HideWindow();
        }
    }
}
