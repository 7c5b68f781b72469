/*
 * Builds the summary tab of the user dashboard from a dashboard data response. Init stores the
 * response, GetInfo reduces it to an InfoForRootDashboard value, and SetProgressBlock writes that
 * value into the practice-time and ranking text fields. Every lookup in the response goes through
 * the feature entry keyed by the id of the first feature in AppSettings. The current user is found
 * by comparing ranking entries with the signed-in user id. Init runs base.Init before anything
 * else, which activates the tab and sets up its pad navigation, and only then fills the panels.
 */
using Dramevio.Common.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.Common.Dashboard;
using Dramevio.Common.Requests.Dashboard;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    /// <summary>
    /// The panels are filled only when Init is called, and nothing in this class updates them
    /// afterwards.
    /// </summary>
    public class DashboardSummary : DashboardTab
    {
        [Header("Practice Time panel")]
        [SerializeField] private Text _averageDailyTime;
        [SerializeField] private Text _totalWeeklyTime;

        [Header("Ranking panel")]
        [SerializeField] private GameObject _containerByDuration;
        [SerializeField] private Text _rankByPoints;
        [SerializeField] private Text _rankByDuration;
        [SerializeField] private Text _beatingText;
        [SerializeField] private Text _currentClassText;

        /// <summary>
        /// Holds the response from the last Init call. GetInfo reads it, so Init assigns it before
        /// calling GetInfo.
        /// </summary>
        private UserDashboardDataResponse _userDashboardData;

        private const string BEST_TEXT_KEY = "udb_summary_you_beat";
        private const string SPEAKING_TEXT_KEY = "udb_summary_percents_of_your_speaking_is_good";
        private const string TIME_MIN = "udb_time_min";
        private const string KEY_POINTS = "udb_summary_points";
        /// <summary>
        /// Resolves to a single space wrapped in a size-15 tag, "&lt;size=15&gt; &lt;/size&gt;".
        /// TEXT_SIZE_OPEN_TAG and TEXT_SIZE_CLOSED_TAG are constants, so they already have their
        /// values when this static field is initialised.
        /// </summary>
        private static readonly string SPACE = string.Format(TEXT_SIZE_OPEN_TAG, 15) + " " + TEXT_SIZE_CLOSED_TAG;


        private const string TEXT_SIZE_OPEN_TAG = "<size={0}>";
        private const string TEXT_SIZE_CLOSED_TAG = "</size>";
        private const int SMALL_TEXT_SIZE = 50;

        public override void Init(UserDashboardDataResponse data)
        {
            base.Init(data);
            _userDashboardData = data;
            var summaryData = GetInfo();
            SetProgressBlock(summaryData);
        }

        /// <summary>
        /// Derives every summary figure from _userDashboardData. The ranking maps are keyed by rank
        /// as a string ("1", "2", ...), and each entry holds a user id and a string value. Both
        /// keys and values go through int.Parse, so non-numeric text throws FormatException. If the
        /// user is absent from a ranking, that rank (and the earned points) stay 0.
        /// </summary>
        private InfoForRootDashboard GetInfo()
        {
            int earnedPoints = 0;
            int myRankByPoints = 0;
            int myRankByDuration = 0;

            Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> rankingByPoints = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byTotalPoints.values;
            foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> data in rankingByPoints)
            {
                // Stops at the first entry for the signed-in user. In this ranking, the entry's
                // value is the user's point total.
                if (data.Value.userId == AppSettings.Instance.AuthSettings.UserID )
                {
                    earnedPoints = int.Parse(data.Value.value);
                    myRankByPoints = int.Parse(data.Key);
                    break;
                }
            }

            Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> rankingByDuration = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byDuration.values;
            foreach (KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> data in rankingByDuration)
            {
                if (data.Value.userId == AppSettings.Instance.AuthSettings.UserID )
                {
                    myRankByDuration = int.Parse(data.Key);
                    break;
                }
            }

            // Benchmarks
            int beatedByPoints = myRankByPoints != 1 ? (int) ((1.0f - ((float)myRankByPoints / (float)rankingByPoints.Count)) * 100) : 100;
            // Gives the share of the ranking below the user as a percentage, truncated to an int.
            // Rank 5 of 20 entries gives (1 - 5/20) * 100 = 75. Rank 1 is forced to 100. A rank of
            // 0 (user not found) also yields 100 from the formula when the ranking is not empty.
            int beatedByDuration = myRankByDuration != 1 ? (int) ((1.0f - ((float)myRankByDuration / (float)rankingByDuration.Count)) * 100) : 100;

            print($"beatedByPoints = {beatedByPoints}, beatedByDuration = {beatedByDuration}");
            // The points-based benchmark is the one carried into the result and shown as the "you
            // beat" figure.
            int beatedClassmate = beatedByPoints;
            // Empty when the response has no class id; otherwise it is the name of the entry in
            // classes whose key equals classId.
            string currentClassName = string.IsNullOrEmpty(_userDashboardData .classId) ? string.Empty : _userDashboardData.classes.FirstOrDefault(x => x.Key == _userDashboardData .classId).Value.name;

            // Speaking good
            UserDashboardDataResponse.DashboardData.ASR speakingDifficulty = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].asrLevelAnalysis;
            // Low difficulty is the starting choice, and it stays selected for any
            // ASRDifficultyLevel other than Easy, Medium or Hard.
            var mainDifficulty = speakingDifficulty.lowDifficulty;
            switch (AppSettings.Instance.UserSettings.ASRDifficultyLevel)
            {
                case AppSettings.ASRDifficulty.Easy:
                    mainDifficulty = speakingDifficulty.lowDifficulty;
                    break;
                case AppSettings.ASRDifficulty.Medium:
                    mainDifficulty = speakingDifficulty.middleDifficulty;
                    break;
                case AppSettings.ASRDifficulty.Hard:
                    mainDifficulty = speakingDifficulty.highDifficulty;
                    break;
            }
            int speakingGoodPercent = 0;
            // All four counts must be present, otherwise the percentage stays 0. The counts arrive
            // as strings and are parsed with int.Parse.
            if (mainDifficulty != null && mainDifficulty.good != null && mainDifficulty.fair != null && mainDifficulty.moderate != null && mainDifficulty.poor != null)
            {
                int goodValue = int.Parse(mainDifficulty.good);
				int summ = int.Parse(mainDifficulty.fair) + int.Parse(mainDifficulty.good) + int.Parse(mainDifficulty.moderate) + int.Parse(mainDifficulty.poor);
                // Skips division when the total is zero. A good count of 1 out of a total of 4
                // gives 25; fractions are truncated toward zero by the int cast.
                if (goodValue > 0 && summ != 0) 
                {
                    speakingGoodPercent = (int) ((float) goodValue / (float) summ * 100);
                }
            }

            // Practice time
            Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> rankingByDurationData = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byDuration.values;
            // FirstOrDefault returns a default pair with a null Value when the user has no
            // duration entry, and the next line maps that case to "0".
            KeyValuePair<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> currentUser = rankingByDurationData.FirstOrDefault(d => d.Value.userId == AppSettings.Instance.AuthSettings.UserID);
            string duration = currentUser.Value != null ? currentUser.Value.value : "0";
            // Reads the duration value as milliseconds: 4,200,000 gives 70 minutes.
            TimeSpan totalTime = TimeSpan.FromMilliseconds(int.Parse(duration));
            // Divides the total minutes by periodOfLearning, so 70 minutes over a period of 7
            // gives a daily average of 10 minutes.
            double averageDailyMinutes = totalTime.TotalMinutes / _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].summary.attendance.periodOfLearning;
            // A zero period makes the division infinite or NaN, and TimeSpan.FromMinutes throws on
            // such values, so those results become zero.
            TimeSpan averageTime = TimeSpan.FromMinutes(double.IsNaN(averageDailyMinutes) || double.IsInfinity(averageDailyMinutes) ? 0 : averageDailyMinutes);

            return new InfoForRootDashboard
            {
                EarnedPoints = earnedPoints,
                TotalTimeWeekly = totalTime,
                AverageTimeDaily = averageTime,
                SpeakingGoodPercent = speakingGoodPercent,
                MyRankByPoints = myRankByPoints,
                MyRankByDuration = myRankByDuration,
                BeatedClassmate = beatedClassmate,
                CurrentClassName = currentClassName
            };
        }


        /// <summary>
        /// Writes the computed figures into the UI. It reads only the struct, never the response
        /// itself.
        /// </summary>
        private void SetProgressBlock(InfoForRootDashboard info)
        {
            // === Practice Time panel ===
            // _totalWeeklyTime
            var totalWeeklyTime = DashboardRoot.FormattedDate(info.TotalTimeWeekly, false);
            // If DashboardRoot.FormattedDate returns null or empty, the field shows 0 followed by
            // the localized minutes unit from the talkingPetsUI table.
            _totalWeeklyTime.text = !string.IsNullOrEmpty(totalWeeklyTime) ? totalWeeklyTime : $"0 {LocalizationManager.GetString("talkingPetsUI", TIME_MIN)}";

            // _averageDailyTime
            var averageDailyTime = DashboardRoot.FormattedDate(info.AverageTimeDaily, false);
            _averageDailyTime.text = !string.IsNullOrEmpty(averageDailyTime) ? averageDailyTime : $"0 {LocalizationManager.GetString("talkingPetsUI", TIME_MIN)}";


            // === Ranking panel ===
            if (info.MyRankByPoints == info.MyRankByDuration)
            {
                // Equal ranks collapse the panel to the rank by points alone.
                _containerByDuration.SetActive(false);
                _rankByPoints.text = info.MyRankByPoints.ToString();
            }
            else
            {
                // Different ranks activate the duration container so that both numbers show.
                _containerByDuration.SetActive(true);
                _rankByPoints.text = info.MyRankByPoints.ToString();
                _rankByDuration.text = info.MyRankByDuration.ToString();
            }
            // The localized template is filled with BeatedClassmate as its single format argument.
            _beatingText.text = string.Format(LocalizationManager.GetString("talkingPetsUI", BEST_TEXT_KEY), info.BeatedClassmate);
            // Without a class name, a localized no-class label is shown instead.
            _currentClassText.text = !string.IsNullOrEmpty(info.CurrentClassName) ? info.CurrentClassName : LocalizationManager.GetString("talkingPetsUI", "udb_summary_no_class");
        }

        /// <summary>
        /// Builds rich text from the prefix and value at the current size, the size-15 space, and
        /// then the localized caption at size 50. For prefix "+", value "5" and a caption that
        /// resolves to "pts", the result is "+5&lt;size=15&gt;
        /// &lt;/size&gt;&lt;size=50&gt;pts&lt;/size&gt;".
        /// </summary>
        private string GetRichText(string prefix, string value, string caption)
        {
            return prefix + value + SPACE + string.Format(TEXT_SIZE_OPEN_TAG, SMALL_TEXT_SIZE) + LocalizationManager.GetString("talkingPetsUI", caption) + TEXT_SIZE_CLOSED_TAG;
        }

        /// <summary>
        /// Carries values from GetInfo to SetProgressBlock. TotalTimeWeekly holds the user's whole
        /// duration from the duration ranking, and AverageTimeDaily holds that duration divided by
        /// the period of learning.
        /// </summary>
        private struct InfoForRootDashboard
        {
            public int EarnedPoints;
            public TimeSpan TotalTimeWeekly;
            public TimeSpan AverageTimeDaily;
            public int SpeakingGoodPercent;
            public int MyRankByPoints;
            public int MyRankByDuration;

            public int BeatedClassmate;
            public string CurrentClassName;

            /// <summary>
            /// Lists every field on its own indented line under a header line.
            /// </summary>
            public override string ToString()
            {
                return $"InfoForRootDashboard:" +
                    $"\n    EarnedPoints: {EarnedPoints}" +
                    $"\n    TotalTimeWeekly: {TotalTimeWeekly}" +
                    $"\n    AverageTimeDaily: {AverageTimeDaily}" +
                    $"\n    SpeakingGoodPercent: {SpeakingGoodPercent}" +
                    $"\n    MyRankByPoints: {MyRankByPoints}" +
                    $"\n    MyRankByDuration: {MyRankByDuration}" +
                    $"\n    BeatedClassmate: {BeatedClassmate}" +
                    $"\n    In Class: {CurrentClassName}";
            }
        }
    }
}
