/*
 * Fills the summary tab of the user dashboard: total and average daily practice time, the user's
 * rank by points and by duration, a percentage of classmates beaten, and the current class name.
 * Init stores the response. GetInfo then reduces it to one InfoForRootDashboard value for the
 * current user and the first configured feature. SetProgressBlock writes that value into the UI
 * texts, with localized strings taken from the talkingPetsUI table.
 */
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
	public class DashboardSummary : DashboardTab
	{
		[Header("Practice Time panel")]
		[SerializeField]
		private Text _averageDailyTime;
		[SerializeField]
		private Text _totalWeeklyTime;

		[Header("Ranking panel")]
		[SerializeField]
		private GameObject _containerByDuration;
		[SerializeField]
		private Text _rankByPoints;
		[SerializeField]
		private Text _rankByDuration;
		[SerializeField]
		private Text _beatingText;
        [SerializeField]
        private Text _currentClassText;

        private UserDashboardDataResponse _userDashboardData;

        private const string BEST_TEXT_KEY = "udb_summary_you_beat";
        private const string SPEAKING_TEXT_KEY = "udb_summary_percents_of_your_speaking_is_good";
        private const string TIME_MIN = "udb_time_min";
        private const string KEY_POINTS = "udb_summary_points";

        /// <summary>
        /// Pattern for a Unity rich-text size tag; SPACE wraps a single space at size 15.
        /// </summary>
        private const string TEXT_SIZE_OPEN_TAG = "<size={0}>";
		private const string TEXT_SIZE_CLOSED_TAG = "</size>";
		private static readonly string SPACE = string.Format(TEXT_SIZE_OPEN_TAG, 15) + " " + TEXT_SIZE_CLOSED_TAG;

		private const int SMALL_TEXT_SIZE = 50;

		/// <summary>
		/// Snapshot of the figures shown on the tab; ToString gives a multi-line dump suitable for
		/// logging.
		/// </summary>
		private struct InfoForRootDashboard
		{
			public int EarnedPoints;
			/// <summary>
			/// Filled from the user's total in the duration ranking.
			/// </summary>
			public TimeSpan TotalTimeWeekly;
			public TimeSpan AverageTimeDaily;
			public int SpeakingGoodPercent;
			public int MyRankByPoints;
			public int MyRankByDuration;
			public int BeatedClassmate;
            public string CurrentClassName;

            public override string ToString()
			{
				string str = "InfoForRootDashboard:" +
					"\n    EarnedPoints: " + EarnedPoints +
					"\n    TotalTimeWeekly: " + TotalTimeWeekly +
					"\n    AverageTimeDaily: " + AverageTimeDaily +
					"\n    SpeakingGoodPercent: " + SpeakingGoodPercent +
					"\n    MyRankByPoints: " + MyRankByPoints +
					"\n    MyRankByDuration: " + MyRankByDuration +
					"\n    BeatedClassmate: " + BeatedClassmate +
                    "\n    In Class: " + CurrentClassName;
				return str;
			}
		}

		#region Init
		public override void Init(UserDashboardDataResponse data)
		{
			base.Init(data);
			AnalyticsService.OpenDashboardTabEvent("Summary");

            _userDashboardData = data;

			InfoForRootDashboard info = GetInfo();
            SetProgressBlock(info);
		}
		#endregion

		/// <summary>
		/// Finds the current user in both rankings by user id, derives the time and percent
		/// figures, and packs everything into one value; a user missing from a ranking leaves that
		/// rank at 0.
		/// </summary>
		private InfoForRootDashboard GetInfo()
		{
			//YOUR MEST POINTS!
			int earnedUsers = 0;
            int total = 0;
			int timeUsers = 0;
            // Each ranking entry's key is read as the rank and its value as the score, so both
            // must parse as int.
            var valuesByPoints = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byTotalPoints.values;
            foreach (var item in valuesByPoints)
            {
                if(item.Value.userId == AppSettings.Instance.AuthSettings.UserID)
                {
                    earnedUsers = int.Parse(item.Value.value);
                    total = int.Parse(item.Key);
                    break;
                }
            }

			//YOUR MEST TIME!
			//3 YOU BEAT THE CLASSMATE
			var valuesByDuration = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byDuration.values;
            foreach (var item in valuesByDuration)
            {
                if (item.Value.userId == AppSettings.Instance.AuthSettings.UserID)
                {
                    timeUsers = int.Parse(item.Key);
                    break;
                }
            }

			// Gives the share of the ranked list placed below the user. Rank 1 is always 100, and
			// rank 3 of 10 gives (1 - 0.3) * 100 = 70.
			int beatedByPoints = total == 1 ? 100 : (int)((1 - (float)total / (float)valuesByPoints.Count) * 100);
            int beatedByDuration = timeUsers == 1 ? 100 : (int)((1 - (float)timeUsers / (float)valuesByDuration.Count) * 100);
			// Only the points figure feeds BeatedClassmate; the duration figure is only logged.
			print($"beatedByPoints = {beatedByPoints}, beatedByDuration = {beatedByDuration}");
            int betedMy = beatedByPoints;

            //4 CLASSROOM:
            string classRoomName = string.IsNullOrEmpty(_userDashboardData.classId)
                ? string.Empty : _userDashboardData.classes.FirstOrDefault(x => x.Key == _userDashboardData.classId).Value.name;

			//5 SPEAKING -
			var asrValues = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].asrLevelAnalysis;
			var asr = asrValues.lowDifficulty;
			// Picks the ASR block for the current difficulty, keeping the low block for any other
			// value.
			switch (AppSettings.Instance.UserSettings.ASRDifficultyLevel)
			{
				case AppSettings.ASRDifficulty.Easy:
					asr = asrValues.lowDifficulty;
					break;
				case AppSettings.ASRDifficulty.Medium:
					asr = asrValues.middleDifficulty;
					break;
				case AppSettings.ASRDifficulty.Hard:
					asr = asrValues.highDifficulty;
					break;
				default:
					break;
			}

			int speakingGoodPercent = 0;
			if (asr != null && asr.good != null && asr.fair != null && asr.moderate != null && asr.poor != null)
			{
				int good = int.Parse(asr.good);
				int sum = int.Parse(asr.fair) + int.Parse(asr.good) + int.Parse(asr.moderate) + int.Parse(asr.poor);
				// Stays 0 unless there is at least one good rating; for example, 6 good out of 8
				// in total gives 75.
				if (good > 0 && sum != 0)
				{
					speakingGoodPercent = (int)((float)good / sum * 100);
				}
			}

            var part = _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byDuration.values;
            // A user missing from the duration ranking gives "0"; the value is read as
            // milliseconds.
            string totalMsDur = part.FirstOrDefault(d => d.Value.userId == AppSettings.Instance.AuthSettings.UserID).Value?.value ?? "0";
            TimeSpan ts = TimeSpan.FromMilliseconds(int.Parse(totalMsDur));
            // Average per unit of periodOfLearning: 3,600,000 ms is 60 minutes, which over a
            // period of 7 gives about 8.57 minutes. A period of 0 yields infinity or NaN, and the
            // next line turns that into 0.
            double timeSpanCountInMin = ts.TotalMinutes / _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].summary.attendance.periodOfLearning;
            TimeSpan averageTimeDaily = TimeSpan.FromMinutes(double.IsNaN(timeSpanCountInMin) || double.IsInfinity(timeSpanCountInMin) ? 0 : timeSpanCountInMin);

            InfoForRootDashboard outInfo = new InfoForRootDashboard
			{ 	EarnedPoints = earnedUsers,
				TotalTimeWeekly = ts,
                AverageTimeDaily = averageTimeDaily,
                SpeakingGoodPercent = speakingGoodPercent,
				MyRankByPoints = total,
				MyRankByDuration = timeUsers,
                BeatedClassmate = betedMy,
                CurrentClassName = classRoomName
			};

			return outInfo;
		}


        #region SetProgressBlock
        /// <summary>
        /// An empty formatted duration falls back to a localized "0" minutes label.
        /// </summary>
        private void SetProgressBlock(InfoForRootDashboard info)
        {
            string totalWeekly = DashboardRoot.FormattedDate(info.TotalTimeWeekly, false);
            _totalWeeklyTime.text = (!string.IsNullOrEmpty(totalWeekly) ? totalWeekly : "0 " + LocalizationManager.GetString("talkingPetsUI", TIME_MIN));
      
            string averageDaily = DashboardRoot.FormattedDate(info.AverageTimeDaily, false);
            _averageDailyTime.text = (!string.IsNullOrEmpty(averageDaily) ? averageDaily : "0 " + LocalizationManager.GetString("talkingPetsUI", TIME_MIN));


            // Equal ranks collapse to a single number by hiding the duration container.
            if (info.MyRankByPoints == info.MyRankByDuration)
			{
				_containerByDuration.SetActive(false);
				_rankByPoints.text = info.MyRankByPoints.ToString();
			}
			else
			{
				_containerByDuration.SetActive(true);
				_rankByPoints.text = info.MyRankByPoints.ToString();
				_rankByDuration.text = info.MyRankByDuration.ToString();
			}

			// The localized string is used as a format string, with the beaten percent as argument
			// 0.
			_beatingText.text = string.Format(LocalizationManager.GetString("talkingPetsUI", BEST_TEXT_KEY), info.BeatedClassmate);

            // An empty class name shows a localized placeholder instead.
            _currentClassText.text = !string.IsNullOrEmpty(info.CurrentClassName) 
                ? info.CurrentClassName 
                : LocalizationManager.GetString("talkingPetsUI", "udb_summary_no_class");
        }

        /// <summary>
        /// Concatenates prefix and value, a size-15 space, then the localized caption at size 50,
        /// e.g. value "12" gives 12&lt;size=15&gt;
        /// &lt;/size&gt;&lt;size=50&gt;caption&lt;/size&gt;.
        /// </summary>
        private string GetRichText(string prefix, string value, string caption)
		{
			return prefix
				+ value + SPACE
				+ string.Format(TEXT_SIZE_OPEN_TAG, SMALL_TEXT_SIZE)
                    + LocalizationManager.GetString("talkingPetsUI", caption)
				+ TEXT_SIZE_CLOSED_TAG;
		}
		#endregion

	}
}
