/*
 * Renders the leaderboard tab for the first feature, ranked either by total points or by duration.
 * Init stores the response, shows the class caption and builds the list. Each rebuild first
 * returns every row to DashboardRankingRecordPool, then takes one pooled row per entry, fills it
 * and highlights the current user. It then scrolls the content so the current user sits near the
 * top. The computed scroll offset is kept in _offset so OnEnable can apply it again, and
 * OnButtonClick rebuilds the list for the other ranking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
    public class DashboardRanking : DashboardTab
    {
        [SerializeField]
        private RectTransform _contentContainer;

        [SerializeField]
        private ScrollRect _scrollView;

        [SerializeField]
        private DashboardRankingRecordPool _recordsPool;
        
        [SerializeField]
        private Button _pointsButton;

        [SerializeField]
        private Button _timeButton;

        [SerializeField]
        private Text _className;

        [SerializeField]
        private GameObject _changeButton;

        /// <summary>
        /// Scroll position from the last rebuild. It stays 0 until RefreshUserList has run.
        /// </summary>
        private float _offset;

        private UserDashboardDataResponse _userDashboardData;

        public override void Init(UserDashboardDataResponse data)
        {
            this._userDashboardData = data;

            RefreshButtons();
            base.Init(data);
            AnalyticsService.OpenDashboardTabEvent("Ranking");

            // The class name is used only when the response has a class id and that class has a
            // non-empty name; otherwise the localized "no class" text is shown.
            string dataClass = !string.IsNullOrEmpty(data.classId) && !string.IsNullOrEmpty(data.classes[data.classId].name) ? data.classes[data.classId].name : LocalizationManager.GetString("talkingPetsUI", "udb_ranking_no_class");
            this._className.text = "<color=#FFE273FF>" + LocalizationManager.GetString("talkingPetsUI", "udb_ranking_class") + "</color> " +
                                   "<color=#FFFFFFFF>" + dataClass + "</color>";

            // The change-class button is offered only when the user belongs to a class.
            _changeButton.SetActive(!string.IsNullOrEmpty(data.classId));

            RefreshUserList();
        }

        private void OnEnable()
        {
            // Reapplies the stored offset each time the tab becomes active, so the list opens
            // scrolled to the current user again.
            StartCoroutine(SetNormalPosition(_offset));
        }

        private void RefreshUserList(bool isPoint = true)
        {
            AnalyticsService.RankingFilterChangeEvent(isPoint);
            // Inertia is switched off before the rows are replaced so leftover scroll velocity
            // does not move the content while it is rebuilt; SetNormalPosition turns it back on.
            this._scrollView.inertia = false;

            ClearContentList();
            int number = 0;
            int currentUserPosition = 0;

            // isPoint false selects the duration ranking and true selects the total-points
            // ranking, both taken from the first configured feature.
            Dictionary<string, UserDashboardDataResponse.DashboardData.Ranking.RankingBy.RankingUserData> values = !isPoint ? _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byDuration.values 
                : _userDashboardData.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()].ranking.byTotalPoints.values;

            // The container is sized to hold every row, e.g. 25 rows with a record height of 120
            // give 3000.
            float contentContainerSize = _recordsPool.RecordHeight * values.Count;
            _contentContainer.sizeDelta = new Vector2(0, contentContainerSize);

            // Row numbers follow the dictionary's enumeration order: the shown number is the loop
            // index plus one, not the entry's key.
            foreach (var record in values)
            {
                DashboardRankingRecord record1 = this._recordsPool.GetRecord();
                record1.name = "user_record_" + number;
                record1.transform.SetParent(_contentContainer, false);
                record1.ChangeState(isPoint);

                record1.Number = (number + 1).ToString();
                // Progress is measured against the entry keyed "1", e.g. 450 points against a
                // leader's 900 gives 0.5. That entry must exist and every value must parse as a
                // number. A leader value of "0" gives 0 for every row.
                record1.UserProgress = values["1"].value != "0" ?
                    float.Parse(record.Value.value) / float.Parse(values["1"].value)
                    : 0;

                UserDashboardDataResponse.DashboardUser user = _userDashboardData.users[record.Value.userId];

                record1.UserName = user.name;

                if (isPoint)
                {
                    record1.Points = record.Value.value;
                }
                else
                {
                    // Duration values are in milliseconds. They are cut to whole seconds and split
                    // into hours, minutes and seconds, e.g. 3,725,000 ms becomes 3725 s and then
                    // "01:02:05". Hours are not wrapped, so more than 99 hours prints more digits.
                    int totalSeconds = int.Parse(record.Value.value);
                    totalSeconds /= 1000;
                    record1.Duration = string.Format("{0:00}:{1:00}:{2:00}", (totalSeconds / (3600)) , (totalSeconds / 60) % 60, (totalSeconds % 60));
                }

                if (record.Value.userId == AppSettings.Instance.AuthSettings.UserID)
                {
                    // The current user's key is read as their rank and drives the scroll offset
                    // below.
                    currentUserPosition = int.Parse(record.Key);
                    record1.IsCurrentUserRecord = true;

                    record1.SetDarkBack();
                }
                number++;
            }

            // Scrolls so the row above the current user is at the top, e.g. rank 5 with a record
            // height of 120 gives 120 × 3 = 360. Ranks 1 and 2, or a user who is not listed, give
            // 0.
            _offset = _recordsPool.RecordHeight * Math.Max(0, (currentUserPosition - 2));

            StartCoroutine(SetNormalPosition(_offset));
            RefreshButtons(isPoint);
        }

        /// <summary>
        /// Waits two frames after a rebuild before moving the content, then two more before turning
        /// inertia back on, so the scroll view does not carry any motion over the jump.
        /// </summary>
        private IEnumerator SetNormalPosition(float offset)
        {
            Debug.Log("SetNormalPosition " + offset);
            _scrollView.inertia = false;

            yield return null;
            yield return null;

            _contentContainer.anchoredPosition = new Vector2(0, offset);

            yield return null;
            yield return null;

            _scrollView.inertia = true;
        }

        private void RefreshButtons(bool isPoints = true)
        {
            // The button for the mode already shown is disabled and the other one is enabled.
            _pointsButton.interactable = !isPoints;
            _timeButton.interactable = isPoints;
        }
        
        public void OnButtonClick(bool isPoints)
        {
            // isPoints true shows the points ranking and false shows the duration ranking; the tap
            // sound plays before the rebuild.
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/tab_on_tap");

            RefreshUserList(isPoints);
        }

        private void ClearContentList()
        {
            // Children are copied into a separate list first because ReturnRecords reparents each
            // row to the pool, which would shrink childCount during the loop.
            List<DashboardRankingRecord> recordsList = new List<DashboardRankingRecord>();

            for (int i = 0; i < _contentContainer.childCount; i++)
            {
                recordsList.Add(_contentContainer.GetChild(i).GetComponent<DashboardRankingRecord>());
            }

            _recordsPool.ReturnRecords(recordsList);
        }
    }
}
