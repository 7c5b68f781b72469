/*
 * Renders the speaking tab of the user dashboard for the ASR difficulty held in the user settings.
 * It shows the recorded-word count, a four-segment ring chart of good, moderate, fair and poor
 * ratings, and the active package's points. Init caches the response and calls PrepareData, which
 * turns the three per-difficulty ASR blocks into SpeakingDifficultyData entries and then calls
 * InitDiagram to size and rotate the chart images. Choosing another difficulty in the selector
 * popup changes the setting and re-runs Init on the cached response, so the tab redraws without a
 * new request.
 */
using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
	public class DashboardSpeaking : DashboardTab
	{
		[SerializeField]
		private Text _packageCaption;
		[SerializeField]
		private Text _packagePoints;

		[Header("Sprites")]
		[SerializeField]
		private Image _goodSprite;
		[SerializeField]
		private Image _moderateSprite;
		[SerializeField]
		private Image _fairSprite;
		[SerializeField]
		private Image _poorSprite;

		[Header("Text values")]
		[SerializeField]
		private Text _recordedWords;
		[SerializeField]
		private Text _goodTextValue;
		[SerializeField]
		private Text _moderateTextValue;
		[SerializeField]
		private Text _fairTextValue;
		[SerializeField]
		private Text _poorTextValue;

		[SerializeField]
		private Text _ASRDifficultyLevelText;

		/// <summary>
		/// Degrees of gap between neighbouring chart segments, also subtracted from each segment's
		/// rotation.
		/// </summary>
		private const float SPACE_RANGE = 5f;

		private UserDashboardDataResponse _cachedResponse;
		/// <summary>
		/// Rebuilt on every PrepareData call and keyed by difficulty, so the current setting
		/// selects one entry.
		/// </summary>
		private Dictionary<AppSettings.ASRDifficulty, SpeakingDifficultyData> _difficultyDataDictionary = new Dictionary<AppSettings.ASRDifficulty, SpeakingDifficultyData>();

		#region Init&Close
		public override void Init(UserDashboardDataResponse data)
		{
			base.Init(data);
			AnalyticsService.OpenDashboardTabEvent("Speaking");

			_cachedResponse = data;

			_ASRDifficultyLevelText.text = "<color=#47D1F5FF>" + LocalizationManager.GetString("talkingPetsUI", "udb_speaking_asr_level") + ":</color> " + "<color=#E7782DFF>" +
						LocalizationManager.GetString("talkingPetsUI", "settings_" + AppSettings.Instance.UserSettings.ASRDifficultyLevel.ToString().ToLower()) + "</color>";

			PrepareData(data);
		}

		private void PrepareData(UserDashboardDataResponse response)
		{
			// Clearing is required because Init runs again after each difficulty change, and Add
			// throws on a key that is already present.
			_difficultyDataDictionary.Clear();

			// All figures come from the entry keyed by the first configured feature's id string.
			var asr = response.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].asrLevelAnalysis;
			SpeakingDifficultyData low = new SpeakingDifficultyData(asr.lowDifficulty);
			SpeakingDifficultyData medium = new SpeakingDifficultyData(asr.middleDifficulty);
			SpeakingDifficultyData high = new SpeakingDifficultyData(asr.highDifficulty);

			_difficultyDataDictionary.Add(AppSettings.ASRDifficulty.Easy, low);
			_difficultyDataDictionary.Add(AppSettings.ASRDifficulty.Medium, medium);
			_difficultyDataDictionary.Add(AppSettings.ASRDifficulty.Hard, high);

			_recordedWords.text = _difficultyDataDictionary[AppSettings.Instance.UserSettings.ASRDifficultyLevel].summ.ToString();

			// Stays 0 when the current user is not in the points ranking, and a matching entry's
			// value must parse as an int.
			int earned = 0;
			var values = response.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byTotalPoints.values;
			foreach (var item in values)
			{
				if (item.Value.userId == AppSettings.Instance.AuthSettings.UserID)
				{
					earned = int.Parse(item.Value.value);
					break;
				}
			}
			
			UpdatePackageInfo(earned);
			InitDiagram();
		}

		private void InitDiagram()
		{
			AppSettings.ASRDifficulty level = AppSettings.Instance.UserSettings.ASRDifficultyLevel;
			int good = _difficultyDataDictionary[level].goodPercent;
			int moderate = _difficultyDataDictionary[level].moderatePercent;
			int fair = _difficultyDataDictionary[level].fairPercent;
			int poor = _difficultyDataDictionary[level].poorPercent;

			Dictionary<Image, float> values = new Dictionary<Image, float>();
			values.Add(_goodSprite, good);
			values.Add(_moderateSprite, moderate);
			values.Add(_fairSprite, fair);
			values.Add(_poorSprite, poor);

			_goodTextValue.text = good.ToString("N0") + "%";
			_moderateTextValue.text = moderate.ToString("N0") + "%";
			_fairTextValue.text = fair.ToString("N0") + "%";
			_poorTextValue.text = poor.ToString("N0") + "%";


			// Despite the name, this counts the categories with a percent above zero.
			byte NaNCount = _difficultyDataDictionary[level].NaNPercentCount;
			// With two or more visible segments, 5 degrees per segment are removed for gaps. Four
			// segments give 360 - 20 = 340 and a multiplier of about 0.944, while a single segment
			// keeps the full ring.
			float range = (360f - SPACE_RANGE * (NaNCount > 1 ? (int)NaNCount : 0 ));
			float multipiler = range / 360;
			float fillAmountSumm = 0;
			float lastRot = 0;

			foreach (KeyValuePair<Image, float> value in values)
			{
				if (value.Value > 0)
				{
					value.Key.gameObject.SetActive(true);
					// Example: 50% with four segments gives 0.5 * 0.944 = 0.472 of a full circle.
					value.Key.fillAmount = (value.Value / 100f * multipiler);
					// Each segment starts where the previous one ended, minus a gap. The first
					// gets -5 degrees, and a 0.472 segment before it puts the next at -5 - 170 - 5
					// = -180, with angles read back equivalent modulo 360.
					value.Key.transform.localEulerAngles = new Vector3(0, 0, lastRot - 360 * fillAmountSumm - SPACE_RANGE);
					// Holds only the last placed segment's fill, not a running total; lastRot
					// carries the accumulated rotation.
					fillAmountSumm = value.Key.fillAmount;
					lastRot = value.Key.transform.localEulerAngles.z;
				}
				else
				{
					// Zero-percent categories are hidden and do not move the next segment.
					value.Key.gameObject.SetActive(false);
				}
			}
		}
		#endregion

		private void UpdatePackageInfo(int score)
		{
			_packageCaption.text = _dashboard.GetActivePackageName();
			_packagePoints.text = score.ToString();
		}

		/// <summary>
		/// Shows the package name and blanks the points while a new response is pending.
		/// </summary>
		public override void PrepareToWaitResponse()
		{
			_packageCaption.text = _dashboard.GetActivePackageName();
			_packagePoints.text = string.Empty;
		}

		/// <summary>
		/// Its callback stores the chosen level and redraws from _cachedResponse, so Init must have
		/// run before a selection is made.
		/// </summary>
		public void OpenASRDifficultySelector()
		{
			AnimatedWindow window = UnitySingleton<App>.Instance.WindowManager.WindowASRDifficultySelector;
			DashboardASRDifficultySelector popup = UnitySingleton<App>.Instance.WindowManager.ShowWindow(window, true).GetComponent<DashboardASRDifficultySelector>();

			popup.Init(delegate (AppSettings.ASRDifficulty diffLevel)
			{
				AnalyticsService.SetASRDifficultyEvent(diffLevel.ToString());

				AppSettings.Instance.UserSettings.ASRDifficultyLevel = diffLevel;
				Init(_cachedResponse);
			});
		}

	}

	/// <summary>
	/// Holds the counts and whole-number percents for one ASR difficulty block.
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
			// If the block or any of its four strings is null, every field stays 0; each present
			// string must parse as an int.
			if(difficulty != null && difficulty.good != null && difficulty.fair != null && difficulty.moderate != null && difficulty.poor != null)
			{
				goodValue = int.Parse(difficulty.good);
				moderateValue = int.Parse(difficulty.moderate);
				fairValue = int.Parse(difficulty.fair);
				poorValue = int.Parse(difficulty.poor);

				summ = goodValue + moderateValue + fairValue + poorValue;

				// A zero total leaves all percents at 0. Example: 3 good and 1 moderate give summ
				// 4 and 75/25/0/0, and truncation can leave the total below 100, as 1/1/1 out of 3
				// gives 33 each.
				if(summ != 0)
				{
					goodPercent = (int)((float)goodValue / summ * 100);
					moderatePercent = (int)((float)moderateValue / summ * 100);
					fairPercent = (int)((float)fairValue / summ * 100);
					poorPercent = (int)((float)poorValue / summ * 100);
				}
			}
		}

		public byte NaNPercentCount
		{
			get
			{
				byte count = 0;
				if (goodPercent > 0)
					count++;
				if (moderatePercent > 0)
					count++;
				if (fairPercent > 0)
					count++;
				if (poorPercent > 0)
					count++;

				return count;
			}
		}
	}
}
