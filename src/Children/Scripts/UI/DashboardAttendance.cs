/*
 * Fills the attendance tab of the dashboard with three progress rows: days of learning, total
 * study time and average session length, each compared against a target derived from the learning
 * period. Init picks the first configured feature's data from the response and computes a learned
 * and a needed TimeSpan for each row. SetSliderValues turns each pair into a slider fill, a
 * sprite, label text and colour, and the visibility of the check, success and attention objects.
 * Only rows given attention objects get red/yellow/green grading; the learning-days row always
 * shows green. ReportTabChange sends an analytics event naming how the tab was opened.
 */
using System;
using System.Linq;
using Dramevio.Common.Dashboard;
using DashboardTab = Dramevio.PreSchool.UI.DashboardTab;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.UI;


public class DashboardAttendance : DashboardTab
{
    [Header("Larning Period")] [SerializeField]
    private Text _learningDays;

    [SerializeField] private GameObject _learningDaysGoodCheck;
    [SerializeField] private GameObject _learningDaysGoodBack;
    [SerializeField] private Slider _learningDaysSlider;
    [SerializeField] private Image _learningDaysSliderFill;
    [Header("Study Time")] [SerializeField]
    private Text _totalStudyingTime;

    [SerializeField] private Text _totalStudyingTimeOver;
    [SerializeField] private GameObject _totalStudyingTimeOverGO;
    [SerializeField] private GameObject _totalStudyingGoodCheck;
    [SerializeField] private GameObject _totalStudyingGoodBack;
    [SerializeField] private GameObject _totalStudyingBadAttention;
    [SerializeField] private GameObject _totalStudyingGoodAttention;
    [SerializeField] private Slider _totalStudyingSlider;
    [SerializeField] private Image _totalStudyingSliderFill;
    [Header("Average Time")] [SerializeField]
    private Text _avarageSessionLength;

    [SerializeField] private Text _avarageSessionLengthOver;
    [SerializeField] private GameObject _avarageSessionLengthOverGO;
    [SerializeField] private GameObject _avarageSessiongGoodCheck;
    [SerializeField] private GameObject _avarageSessiongGoodBack;
    [SerializeField] private GameObject _avarageSessiongBadAttention;
    [SerializeField] private GameObject _avarageSessiongGoodAttention;
    [SerializeField] private Slider _avarageSessionSlider;
    [SerializeField] private Image _avarageSessionSliderFill;
    [Header("Sprites")] [SerializeField] private Sprite _sliderFillGreen;
    [SerializeField] private Sprite _sliderFillRed;
    [SerializeField] private Sprite _sliderFillYellow;
    [Header("Colors")] [SerializeField] private Color _normalTextColor = Color.white;
    [SerializeField] private Color _doneTextColor = Color.green;
    [SerializeField] private Color _badTextColor = Color.red;

    /// <summary>
    /// Target minutes per day of the learning period, and also the target average session length.
    /// </summary>
    private const int _DEFAULT_SESSION_TIME = 15; //min

    public override void Init(UserDashboardDataResponse response)
    {
        base.Init(response);

        // Dashboard data is keyed by the first feature's FeatureId as a string. The indexer throws
        // KeyNotFoundException when that key is absent.
        var data = response.featureDashboardData[Dramevio.Core.AppSettings.Instance.Features[0].FeatureId.ToString()];

        var learnedDays = TimeSpan.FromDays(data.summary.attendance.durationOfLearning);
        var needDays = TimeSpan.FromDays(data.summary.attendance.periodOfLearning);


        SetSliderValues(_learningDays, _learningDaysSlider, _learningDaysSliderFill,
            learnedDays, needDays, null, _learningDaysGoodCheck, _learningDaysGoodBack, null, null, null);

        // Total time comes from the byDuration ranking entry whose userId matches the signed-in
        // user, read as milliseconds. With no matching entry the string "0" is parsed, giving zero
        // time.
        var learnedTime = TimeSpan.FromMilliseconds(
            int.Parse(
                data.ranking.byDuration.values.FirstOrDefault(d =>
                    d.Value.userId == Dramevio.Core.AppSettings.Instance.AuthSettings.UserID).Value?.value ?? "0"));
        // Example: a periodOfLearning of 10 days needs 10 × 15 = 150 minutes.
        var needTime = TimeSpan.FromMinutes(data.summary.attendance.periodOfLearning * _DEFAULT_SESSION_TIME);
        SetSliderValues(_totalStudyingTime, _totalStudyingSlider, _totalStudyingSliderFill,
            learnedTime, needTime, _totalStudyingTimeOver,
            _totalStudyingGoodCheck, _totalStudyingGoodBack, _totalStudyingBadAttention, _totalStudyingGoodAttention,
            _totalStudyingTimeOverGO);

        // Example: 75 learned minutes over a 10-day period give 7.5 minutes against the 15-minute
        // target, a ratio of 0.5 and a yellow bar. A period of 0 yields NaN or infinity, which is
        // replaced by 0.
        var raw = learnedTime.TotalMinutes / data.summary.attendance.periodOfLearning;
        var averageTime = TimeSpan.FromMinutes(Double.IsNaN(raw) || Double.IsInfinity(raw) ? 0 : raw);
        var needAverageTime = TimeSpan.FromMinutes(_DEFAULT_SESSION_TIME);
        SetSliderValues(_avarageSessionLength, _avarageSessionSlider, _avarageSessionSliderFill,
            averageTime, needAverageTime, _avarageSessionLengthOver,
            _avarageSessiongGoodCheck, _avarageSessiongGoodBack, _avarageSessiongBadAttention,
            _avarageSessiongGoodAttention, _avarageSessionLengthOverGO);
    }

    private void SetSliderValues(Text label, Slider slider, Image sliderBack,
        TimeSpan learned, TimeSpan needed, Text overTime, 
        GameObject check, GameObject goodBack, GameObject badAtention, GameObject goodAtention, GameObject successTab)
    {
        // Ratio of learned to needed minutes, with needed passed through
        // DashboardRoot.CheckNotZero before dividing. It can exceed 1 until it is clamped below.
        var value = (float) learned.TotalMinutes / DashboardRoot.CheckNotZero(needed.TotalMinutes);
        // Grading applies only when a bad-attention object is given: below 0.3 is red with the
        // warning shown, below 0.6 is yellow, and anything else is green. For example, 0.45 gives
        // yellow.
        if (badAtention != null)
        {
            if (value < 0.3f)
            {
                sliderBack.sprite = _sliderFillRed;
                badAtention.SetActive(true);
                if (goodAtention != null) goodAtention.SetActive(false);
            }
            else if (value < 0.6f)
            {
                sliderBack.sprite = _sliderFillYellow;
                badAtention.SetActive(false);
                if (goodAtention != null) goodAtention.SetActive(false);
            }
            else
            {
                sliderBack.sprite = _sliderFillGreen;
                badAtention.SetActive(false);
                if (goodAtention != null) goodAtention.SetActive(false);
            }
        }
        else
        {
            sliderBack.sprite = _sliderFillGreen;
            if (goodAtention != null) goodAtention.SetActive(false);
        }

        // The slider is clamped to the range _SLIDER_VISUALISE_MIN_VALUE to 1. The red-text test
        // below reads this clamped value, not the raw ratio.
        slider.value = Mathf.Clamp(value, _SLIDER_VISUALISE_MIN_VALUE, 1);
        // Reaching the target exactly counts as done, which shows the check mark and the good
        // background.
        var normalized = learned >= needed;
        check.SetActive(normalized);
        goodBack.SetActive(normalized);
        label.color = slider.value <= 0.3f && badAtention != null
            ? _badTextColor
            : normalized
                ? _doneTextColor
                : _normalTextColor;


        // When done, the label shows only the target. Otherwise it shows "learned/needed", with
        // "0" standing in for an empty formatted learned time.
        var formattedLabel = DashboardRoot.FormattedDate(learned);
        if (normalized)
        {
            label.text = DashboardRoot.FormattedDate(needed);
        }
        else
        {
            label.text = (string.IsNullOrEmpty(formattedLabel) ? "0" : formattedLabel) + "/" + DashboardRoot.FormattedDate(needed);
        }
        
        var textFitter = label.GetComponent<DashboardTextSizeFitter>();
        // The background width is 30, plus the check mark's RectTransform width when done.
        if (textFitter != null) textFitter.SetBackgroundSize(30 + (normalized ? check.transform.GetComponent<RectTransform>().sizeDelta.x : 0));

        // This test is strict: time exactly equal to the target shows the check but not the
        // success object, the overtime text or the good-attention object.
        bool isOver = learned > needed;
        if (successTab != null) successTab.SetActive(isOver);

        if (isOver)
        {
            if (overTime != null)
            {
                // Shows the surplus; for example, 170 learned minutes against 150 needed gives "+
                // " followed by the formatted 20 minutes.
                overTime.text = "+ " + DashboardRoot.FormattedDate(learned - needed);

                var fitter = overTime.GetComponent<DashboardTextSizeFitter>();
                if (fitter != null) fitter.SetBackgroundSize(30);
            }

            if (goodAtention != null) goodAtention.SetActive(true);
        }
    }

    public override void ReportTabChange(bool fromTab)
    {
        // The Source value tells opening from the tab apart from opening via a button.
        Dramevio.AnalyticsService.SendEvent("DBAttendance", new System.Collections.Generic.Dictionary<string, object> {{"Source", fromTab ? "OnTabTap" : "OnButtonTap"}});
    }
}
