/*
 * Edits two durations, a session block time and a progress block time, as hour and minute fields.
 * Enabling the window reads both durations in milliseconds from the blockers, splits them into
 * fields and greys out both Set buttons. Every field edit clamps the typed value, recomputes both
 * durations in milliseconds and enables the session Set button only when the new session total
 * differs from the stored one. Pressing it logs analytics, shows a spinner and runs a remote load
 * carrying both durations; only on success is the session time written back to SessionBlocker.
 */
using System;
using System.Collections.Generic;
using Dramevio;
using Dramevio.Common.DataManagment;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Network;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

public class LearningControlWindow : AnimatedWindow
{
    [SerializeField]
    private InputField _sessionHour;
    [SerializeField]
    private InputField _sessionMinute;
    [SerializeField]
    private InputField _progressHour;
    [SerializeField]
    private InputField _progressMinute;
    [SerializeField]
    private Button _sessionSetButton;
    [SerializeField]
    private Button _progressSetButton;
    [SerializeField]
    private Image _sessionSetBack;
    [SerializeField]
    private Image _progressSetBack;

    [SerializeField]
    private Sprite _greenButtonSprite;
    [SerializeField]
    private Sprite _greyButtonSprite;

    private const int MIN_HOUR = 0;
    /// <summary>
    /// Hour 24 is allowed but forces minutes to 0, so the longest duration is exactly 24 hours.
    /// </summary>
    private const int MAX_HOUR = 24;

    private long _sessionBlockTime;
    private long _progressBlockTime;

    /// <summary>
    /// The minute bounds follow the hour. Hour 0 allows 1 to 59, so the total is never zero. Hour
    /// 24 allows only 0. Any other hour allows 0 to 59.
    /// </summary>
    private int _minMinuteSession = 1;
    private int _maxMinuteSession = 59;

    private int _minMinuteProgress = 1;
    private int _maxMinuteProgress = 59;

    private void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        // Both values are in milliseconds, as FillBlocker reads them through
        // TimeSpan.FromMilliseconds.
        _sessionBlockTime = SessionBlocker.Instance.SessionBlockTime;
        _progressBlockTime = ProgressBlocker.Instance.Duration;

        FillBlocker(_sessionBlockTime, _sessionHour, _sessionMinute);
        FillBlocker(_progressBlockTime, _progressHour, _progressMinute);

        SetButtonInteractable(_sessionSetButton, _sessionSetBack, false);
        SetButtonInteractable(_progressSetButton, _progressSetBack, false);
    }

    public void OnSetSessionLimitClicked()
    {
        AnalyticsService.RequestResultTemplate actionResult = new AnalyticsService.RequestResultTemplate(null, null, null);
        Dictionary<string, object> analyticsData = new Dictionary<string, object>();

        analyticsData.Add("Type:", "Session Limit");

        AnalyticsService.SetProgressBlockerDurationRequest(actionResult, analyticsData);
        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
        // The receiver gets both durations, progress first, even though only the session value is
        // committed on success.
        UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>()
        {
            new SetProgressBockerDurationReceiver(_progressBlockTime, _sessionBlockTime)
        }, DataLoadingType.Remote, isSuccess =>
        {
            if (isSuccess)
            {
                // Committed only after the remote call succeeds. On failure the edited value stays
                // in _sessionBlockTime and the Set button stays enabled, so the user can retry.
                SessionBlocker.Instance.SessionBlockTime = _sessionBlockTime;
                SetButtonInteractable(_sessionSetButton, _sessionSetBack, false);

                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }
            else
            {
             	UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }
        }));
    }

    public void OnSetProgressLimitClicked()
    {
        
    }

    private void FillBlocker(long blockerTime, InputField hourField, InputField minutesField)
    {
        // Hours and Minutes are TimeSpan components, for example 5400000 ms gives 1 and 30.
        var time = TimeSpan.FromMilliseconds(blockerTime);
        hourField.text = time.Hours.ToString();
        minutesField.text = time.Minutes.ToString();
    }

    public void SessionHourChanged(string hourText)
    {
        // The hour is clamped first and its clamped text is re-read, then the minutes are
        // re-clamped to the new bounds. Changing the hour from 3 to 0 with minutes at 0 bumps the
        // minutes to 1, and changing it to 24 forces them to 0.
        TimeChanged(_sessionHour, hourText, MIN_HOUR, MAX_HOUR);
        switch (TryParse(_sessionHour.text, MIN_HOUR))
        {
            case MIN_HOUR:
                _minMinuteSession = 1;
                _maxMinuteSession = 59;
                break;
            case 24:
                _minMinuteSession = 0;
                _maxMinuteSession = 0;
                break;
            default:
                _minMinuteSession = 0;
                _maxMinuteSession = 59;
                break;
        }
        
        TimeChanged(_sessionMinute, _sessionMinute.text, _minMinuteSession, _maxMinuteSession);
    }

    public void ProgressHourChanged(string hourText)
    {
        TimeChanged(_progressHour, hourText, MIN_HOUR, MAX_HOUR);

        switch (TryParse(_progressHour.text, MIN_HOUR))
        {
            case MIN_HOUR:
                _minMinuteProgress = 1;
                _maxMinuteProgress = 59;
                break;
            case 24:
                _minMinuteProgress = 0;
                _maxMinuteProgress = 0;
                break;
            default:
                _minMinuteProgress = 0;
                _maxMinuteProgress = 59;
                break;
        }

        TimeChanged(_progressMinute, _progressMinute.text, _minMinuteProgress, _maxMinuteProgress);
    }

    public void SessionMinuteChanged(string minuteText)
    {
        TimeChanged(_sessionMinute, minuteText, _minMinuteSession, _maxMinuteSession);
    }

    public void ProgressMinuteChanged(string minuteText)
    {
        TimeChanged(_progressMinute, minuteText, _minMinuteProgress, _maxMinuteProgress);
    }

    private void TimeChanged(InputField input, string text, int minValue, int maxValue)
    {
        // Unparsable text falls back to minValue before clamping, so an empty field becomes
        // minValue and "75" with bounds 0 to 59 becomes "59".
        input.text = Mathf.Clamp(TryParse(text, minValue), minValue, maxValue).ToString();

        UpdateTimes();
    }

    private void UpdateTimes()
    {
        // Computed in int milliseconds; the maximum, 24 × 3600000 = 86400000, fits. For example, 1
        // h 30 min gives 3600000 + 1800000 = 5400000.
        int sessionTime = TryParse(_sessionHour.text, MIN_HOUR)*3600000 + TryParse(_sessionMinute.text, _minMinuteSession)*60000;
        int progressTime = TryParse(_progressHour.text, MIN_HOUR)*3600000 + TryParse(_progressMinute.text, _minMinuteProgress)*60000;

        // Only the session button reacts to edits; the progress button keeps the state Init gave
        // it.
        SetButtonInteractable(_sessionSetButton, _sessionSetBack, sessionTime != SessionBlocker.Instance.SessionBlockTime);
        _sessionBlockTime = sessionTime;
        _progressBlockTime = progressTime;
    }

    private void SetButtonInteractable(Button button, Image back, bool interactable)
    {
        if (interactable)
        {
            button.interactable = true;
            back.sprite = _greenButtonSprite;
        }
        else
        {
            button.interactable = false;
            back.sprite = _greyButtonSprite;
        }
    }

    /// <summary>
    /// int.TryParse overwrites result on failure, so defaultValue is returned explicitly in that
    /// case.
    /// </summary>
    private int TryParse(string str, int defaultValue)
    {
        int result = defaultValue;

        if (int.TryParse(str, out result)) return result;

        return defaultValue;
    }
}
