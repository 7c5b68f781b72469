/*
 * Fills the progress tab with the active package name, the point total and two progress rows, one
 * for words and one for dialogues, from the first feature's entry in the dashboard response. Init
 * runs the base setup and then SetGrid, which parses each learned and total count and sets a
 * label, a slider and a check mark for it. PrepareToWaitResponse shows the newly chosen package
 * name at once and blanks the points until a fresh response arrives.
 */
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
    public class DashboardProgress : DashboardTab
    {
        [SerializeField]
        private Text _packageCaption;

        [SerializeField]
        private Text _packagePoints;

        [SerializeField]
        private Text _wordsLearned;

        [SerializeField]
        private GameObject _wordsLearnedGoodCheck;

        [SerializeField]
        private Slider _wordsLearnedSlider;

        [SerializeField]
        private Text _dialoguesLearned;

        [SerializeField]
        private GameObject _dialoguesLearnedGoodCheck;

        [SerializeField]
        private Slider _dialoguesLearnedSlider;

        private const string _TEXT_SIZE_OPEN_TAG = "<size={0}>";
        private const string _TEXT_SIZE_CLOSED_TAG = "</size>";
        private const int _SPACE_SIZE = 10;
        /// <summary>
        /// A single space wrapped in a size-10 rich-text tag, so the gap around the "/" in the
        /// count labels stays narrow whatever the label's font size.
        /// </summary>
        private readonly string _SPACE = string.Format(_TEXT_SIZE_OPEN_TAG, _SPACE_SIZE) + " " + _TEXT_SIZE_CLOSED_TAG;

        public override void Init(UserDashboardDataResponse response)
        {
            base.Init(response);
            SetGrid(response);
        }

        private void SetGrid(UserDashboardDataResponse response)
        {
            UserDashboardDataResponse.DashboardData data = response.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()];
            this._packageCaption.text = _dashboard.GetActivePackageName();
            // Empty or null points are shown as "0" rather than as a blank label.
            this._packagePoints.text = !string.IsNullOrEmpty(data.summary.result.points) ? data.summary.result.points : "0";

            int wordsLearned = 0;
            // TryParse sets the out value to 0 when parsing fails, so a missing or non-numeric
            // count is shown and computed as 0.
            int.TryParse(data.summary.result.learnedWords, out wordsLearned);

            int wordsTotal = 0;
            int.TryParse(data.summary.result.learnedWordsTotal, out wordsTotal);

            _wordsLearned.text = wordsLearned + _SPACE + "/" + _SPACE + wordsTotal;
            // Fill is learned/total clamped to the tab's minimum and 1, e.g. 3 of 12 gives 0.25. A
            // total of 0 becomes 0.01 through CheckNotZero, so any learned word fills the bar, and
            // 0 learned is lifted to the minimum so the bar is never drawn empty.
            _wordsLearnedSlider.value = Mathf.Clamp((float)wordsLearned / DashboardRoot.CheckNotZero(wordsTotal), _SLIDER_VISUALISE_MIN_VALUE, 1);
            // The check is also shown when both counts are 0, because 0 >= 0.
            _wordsLearnedGoodCheck.SetActive(wordsLearned >= wordsTotal);

            int dialoguesLearned = 0;
            int.TryParse(data.summary.result.learnedDialogs, out dialoguesLearned);

            int dialoguesTotal = 0;
            int.TryParse(data.summary.result.learnedDialogsTotal, out dialoguesTotal);

            _dialoguesLearned.text = dialoguesLearned + _SPACE + "/" + _SPACE + dialoguesTotal;
            _dialoguesLearnedSlider.value = Mathf.Clamp((float)dialoguesLearned / DashboardRoot.CheckNotZero(dialoguesTotal), _SLIDER_VISUALISE_MIN_VALUE, 1);
            _dialoguesLearnedGoodCheck.SetActive(dialoguesLearned >= dialoguesTotal);
        }

        public override void PrepareToWaitResponse()
        {
            // DashboardRoot calls this right after a package is picked, before the new data loads,
            // so the caption already names the new package while the points stay empty.
            this._packageCaption.text = _dashboard.GetActivePackageName();
            this._packagePoints.text = string.Empty;
        }
    }
}
