/*
 * Lets a user pick a calendar date with step buttons for month, day and year plus typed day and
 * year fields, keeping the chosen value in one DateTime field. Start wires every button and both
 * fields' end-of-edit events. Show seeds the date and should run before any handler, since each
 * handler builds a new date from the current one and then calls Refresh to write the day, the
 * localized short month name and the year back into the UI.
 */
using System; 
using Dramevio.Common.Localization; 
using UnityEngine; 
using UnityEngine.UI; 
 
public class DatePicker: MonoBehaviour
{
	[SerializeField]
	[Header("Month")]
	private Button _monthNext;

	[SerializeField]
	private Text _monthText;

	[SerializeField]
	private Button _monthPrev;

	[SerializeField]
	[Header("Day")]
	private Button _dayNext;

	[SerializeField]
	private Button _dayPrev;

	[SerializeField]
	private InputField _day;

	[SerializeField]
	[Header("Year")]
	private Button _yearNext;

	[SerializeField]
	private Button _yearPrev;

	[SerializeField]
	private InputField _year;

	/// <summary>
	/// The only stored value; the text fields just mirror it after each Refresh.
	/// </summary>
	private DateTime _currentSelectedDate;

	public DateTime CurrentSelectedDate
	{
		get { return _currentSelectedDate; }
	}

	public void Start()
	{
		_monthNext.onClick.AddListener(() => OnMonthButton(1));
		_monthPrev.onClick.AddListener(() => OnMonthButton(-1));

		_dayNext.onClick.AddListener(() => OnDayButton(1));
		_dayPrev.onClick.AddListener(() => OnDayButton(-1));

		_yearNext.onClick.AddListener(() => OnYearButton(1));
		_yearPrev.onClick.AddListener(() => OnYearButton(-1));

		_day.onEndEdit.AddListener(OnInput);
		_year.onEndEdit.AddListener(OnInput);
	}

	public void Show(DateTime? startDateTime)
	{
		if (startDateTime != null)
		{
			_currentSelectedDate = (DateTime)startDateTime;
		}
		else
		{
			_currentSelectedDate = DateTime.Now;
		}

		Refresh();
	}

	/// <summary>
	/// Blank fields become 1. The year is clamped to the last 100 years up to the current one, and
	/// the day to the current month's length, so typing day 31 while the month is April stores
	/// April 30.
	/// </summary>
	private void OnInput(string text)
	{
		if (string.IsNullOrEmpty(_year.text))
		{
			_year.text = "1";
		}
		if (string.IsNullOrEmpty(_day.text))
		{
			_day.text = "1";
		}

		int year = Mathf.Clamp(int.Parse(_year.text), DateTime.Now.Year - 100, DateTime.Now.Year);
		int day = int.Parse(_day.text);
		day = Mathf.Clamp(day, 1, DateTime.DaysInMonth(year, _currentSelectedDate.Month));
		_currentSelectedDate = new DateTime(year, _currentSelectedDate.Month, day);
		Refresh();
	}

	private void Refresh()
	{
		_day.text = _currentSelectedDate.Day.ToString();
		// Invariant culture yields English abbreviations such as "Jan", lowered to "jan", so the
		// key becomes "month_short_jan" whatever the device language.
		string monthName = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(_currentSelectedDate.Month).ToLower();
		_monthText.text = LocalizationManager.GetString("talkingPetsUI", "month_short_" + monthName);
		_year.text = _currentSelectedDate.Year.ToString();
	}

	private void OnMonthButton(int direction)
	{
		App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
		_currentSelectedDate = _currentSelectedDate.AddMonths(direction);
		Refresh();
	}

	private void OnDayButton(int direction)
	{
		App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
		int day = int.Parse(_day.text);
		// Clamps instead of wrapping: pressing next on January 31 keeps 31, and pressing previous
		// on day 1 keeps 1.
		day = Mathf.Clamp(day + direction, 1, DateTime.DaysInMonth(_currentSelectedDate.Year, _currentSelectedDate.Month));
		_currentSelectedDate = new DateTime(_currentSelectedDate.Year, _currentSelectedDate.Month, day);
		Refresh();
	}

	private void OnYearButton(int direction)
	{
		App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
		int year = Mathf.Clamp(int.Parse(_year.text) + direction, DateTime.Now.Year - 100, DateTime.Now.Year);
		// The year is read from the text field. The day shrinks when the month is shorter in the
		// new year, so Feb 29 moving to a non-leap year becomes Feb 28; without this the DateTime
		// constructor would throw.
		int day = Mathf.Min(_currentSelectedDate.Day, DateTime.DaysInMonth(year, _currentSelectedDate.Month));
		_currentSelectedDate = new DateTime(year, _currentSelectedDate.Month, day);
		Refresh();
	}
}
