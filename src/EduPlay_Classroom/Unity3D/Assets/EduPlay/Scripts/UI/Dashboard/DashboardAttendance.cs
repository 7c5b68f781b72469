using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
    public class DashboardAttendance : DashboardTab
    {
        /// <summary>
        /// Planned study minutes per day of the learning period, multiplied by periodOfLearning to
        /// get the total study target.
        /// </summary>
        private const int _DEFAULT_SESSION_TIME = 15;

        [Header("Larning Period")]
        [SerializeField]
        private Text _learningDays;
        [SerializeField]
        private GameObject _learningDaysGoodCheck;
        [SerializeField]
        private GameObject _learningDaysGoodBack;
        [SerializeField]
        private Slider _learningDaysSlider;
        [SerializeField]
        private Image _learningDaysSliderFill;

        [Header("Study Time")]
        [SerializeField]
        private Text _totalStudyingTime;
        [SerializeField]
        private Text _totalStudyingTimeOver;
        [SerializeField]
        private GameObject _totalStudyingTimeOverGO;
        [SerializeField]
        private GameObject _totalStudyingGoodCheck;
        [SerializeField]
        private GameObject _totalStudyingGoodBack;
        [SerializeField]
        private GameObject _totalStudyingBadAttention;
        [SerializeField]
        private GameObject _totalStudyingGoodAttention;
        [SerializeField]
        private Slider _totalStudyingSlider;
        [SerializeField]
        private Image _totalStudyingSliderFill;

        [Header("Average Time")]
        [SerializeField]
        private Text _avarageSessionLength;
        [SerializeField]
        private Text _avarageSessionLengthOver;
        [SerializeField]
        private GameObject _avarageSessionLengthOverGO;
        [SerializeField]
        private GameObject _avarageSessiongGoodCheck;
        [SerializeField]
        private GameObject _avarageSessiongGoodBack;
        [SerializeField]
        private GameObject _avarageSessiongBadAttention;
        [SerializeField]
        private GameObject _avarageSessiongGoodAttention;
        [SerializeField]
        private Slider _avarageSessionSlider;
        [SerializeField]
        private Image _avarageSessionSliderFill;

        [Header("Sprites")]
        [SerializeField]
        private Sprite _sliderFillGreen;
        [SerializeField]
        private Sprite _sliderFillRed;
        [SerializeField]
        private Sprite _sliderFillYellow;

        [Header("Colors")]
        [SerializeField]
        private Color _normalTextColor = Color.white;
        [SerializeField]
        private Color _doneTextColor = Color.green;
        [SerializeField]
        private Color _badTextColor = Color.red;

        public override void Init(UserDashboardDataResponse response)
        {
            base.Init(response);
            AnalyticsService.OpenDashboardTabEvent("Attendance");
            // Reads the first configured feature's dashboard entry, keyed by its FeatureId as a
            // string.
            var featureDashboardData = response.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()];
            TimeSpan attendLearning = TimeSpan.FromDays(featureDashboardData.summary.attendance.durationOfLearning);
            TimeSpan plannedLearning = TimeSpan.FromDays(featureDashboardData.summary.attendance.periodOfLearning);
            // No overtime label, attention icons or success tab are passed, so this bar always
            // uses the green fill and shows only the check and background when done.
            SetSliderValues(_learningDays, _learningDaysSlider, _learningDaysSliderFill, attendLearning, plannedLearning, null, _learningDaysGoodCheck, _learningDaysGoodBack, null, null, null);

            // Finds the current user's entry in the duration ranking. With no match,
            // FirstOrDefault yields a default pair whose Value is null, and "0" is used instead.
            var durationValue = featureDashboardData.ranking.byDuration.values.FirstOrDefault(d => d.Value.userId == AppSettings.Instance.AuthSettings.UserID).Value?.value ?? "0";

            // The ranking value is parsed as milliseconds, for example "5400000" gives 90 minutes.
            // int.Parse throws on text that is not an integer.
            var totalSessionTime = TimeSpan.FromMilliseconds(int.Parse(durationValue));
            // Example: a 10-day period gives a target of 10 × 15 = 150 minutes.
            TimeSpan plannedSessionTime = TimeSpan.FromMinutes(featureDashboardData.summary.attendance.periodOfLearning * _DEFAULT_SESSION_TIME);
            SetSliderValues(_totalStudyingTime, _totalStudyingSlider, _totalStudyingSliderFill, totalSessionTime, plannedSessionTime, _totalStudyingTimeOver, _totalStudyingGoodCheck, _totalStudyingGoodBack, _totalStudyingBadAttention, _totalStudyingGoodAttention, _totalStudyingTimeOverGO);

            // Average minutes per day of the planned period, for example 90 / 10 = 9. A zero
            // period gives infinity or NaN, which the next line turns into 0.
            var averageValue = totalSessionTime.TotalMinutes / featureDashboardData.summary.attendance.periodOfLearning;
            TimeSpan averageSessionTime = TimeSpan.FromMinutes(Double.IsNaN(averageValue) || Double.IsInfinity(averageValue) ? 0 : averageValue);
            TimeSpan plannedAverageSessionTime = TimeSpan.FromMinutes(15);
            SetSliderValues(_avarageSessionLength, _avarageSessionSlider, _avarageSessionSliderFill, averageSessionTime, plannedAverageSessionTime, _avarageSessionLengthOver, _avarageSessiongGoodCheck, _avarageSessiongGoodBack, _avarageSessiongBadAttention, _avarageSessiongGoodAttention, _avarageSessionLengthOverGO);
        }

        /// <summary>
        /// Fills one progress bar. It works out learned/needed, picks the fill sprite and attention
        /// icons, sets the check marks, label text and colour, sizes the label background, and
        /// shows the overflow part when learned exceeds needed. The overtime, badAtention,
        /// goodAtention and successTab arguments may be null.
        /// </summary>
        private void SetSliderValues(Text label, Slider slider, Image sliderBack, TimeSpan learned, TimeSpan needed, Text overTime, GameObject check, GameObject goodBack, GameObject badAtention, GameObject goodAtention, GameObject successTab)
        {
            float sliderValue = (float)learned.TotalMinutes / DashboardRoot.CheckNotZero(needed.TotalMinutes);

            // The red/yellow/green grading applies only when a bad-attention icon is supplied.
            // Example: 9 of 15 minutes gives 0.6, which is not below 0.6, so the fill is green.
            if (badAtention)
            {
                if (sliderValue < 0.3f)
                {
                    sliderBack.sprite = _sliderFillRed;
                    badAtention.SetActive(true);
                    if (goodAtention)
                    {
                        goodAtention.SetActive(false);
                    }
                }
                else if (sliderValue < 0.6f)
                {
                    sliderBack.sprite = _sliderFillYellow;
                    badAtention.SetActive(false);
                    if (goodAtention)
                    {
                        goodAtention.SetActive(false);
                    }
                }
                else
                {
                    sliderBack.sprite = _sliderFillGreen;
                    badAtention.SetActive(false);
                    if (goodAtention)
                    {
                        goodAtention.SetActive(false);
                    }
                }
            }
            else
            {
                // Without a bad-attention icon the fill is always green.
                sliderBack.sprite = _sliderFillGreen;
                if (goodAtention)
                {
                    goodAtention.SetActive(false);
                }
            }

            // The displayed value stops at 1, so a bar over its target shows as full.
            slider.value = Mathf.Clamp(sliderValue, _SLIDER_VISUALISE_MIN_VALUE, 1);

            // Meeting the target exactly counts as done, but isSuccess below needs strictly more,
            // so an exact hit shows the check without the "+" overflow.
            var isDone = learned >= needed;
            check.SetActive(isDone);
            goodBack.SetActive(isDone);

            // The bad colour wins when the clamped bar value is at or below 0.3 and an attention
            // icon exists; otherwise the done colour is used when done, else the normal colour.
            label.color = (slider.value <= 0.3f && badAtention) ? _badTextColor : isDone ? _doneTextColor : _normalTextColor;

            var formattedTime = DashboardRoot.FormattedDate(learned);

            if (!isDone)
            {
                // Shows "learned/needed", using "0" when the learned time formats to an empty
                // string.
                label.text = (!string.IsNullOrEmpty(formattedTime) ? formattedTime : 0.ToString()) + "/" + DashboardRoot.FormattedDate(needed);
            }
            else
            {
                // Once done, only the target time is shown; any surplus appears in the overtime
                // label instead.
                label.text = DashboardRoot.FormattedDate(needed);
            }

            var fitter = label.GetComponent<DashboardTextSizeFitter>();
            if (fitter)
            {
                // The background width is 30 plus the check icon's width when the check is shown.
                fitter.SetBackgroundSize(30 + (isDone ? check.transform.rectTransform().sizeDelta.x : 0));
            }

            bool isSuccess = learned > needed;

            if (successTab)
            {
                successTab.SetActive(isSuccess);
            }

            if (isSuccess)
            {
                if (overTime)
                {
                    overTime.text = "+ " + DashboardRoot.FormattedDate(learned - needed);
                    var overfitter = overTime.GetComponent<DashboardTextSizeFitter>();
                    if (overfitter)
                    {
                        overfitter.SetBackgroundSize(30);
                    }
                }

                // This re-enables the good-attention icon that the grading above switched off, but
                // only when the target was exceeded.
                if (goodAtention)
                {
                    goodAtention.SetActive(true);
                }
            }
        }
    }
}
