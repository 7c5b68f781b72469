/*
 * Counts down on a TextMesh to the local midnight after the last server time held by
 * ProgressBlocker. It ticks once per second on its own copy of that time and raises OnTimerEnd
 * when the remaining time reaches zero.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonSelectorTimer : MonoBehaviour
    {
        public event Action OnTimerEnd;

        [SerializeField]
        private TextMesh _timerText;
        private DateTime _serverLocalTime;
        private string _topicID;
        /// <summary>
        /// Static, so OnTimerEnd fires at most once per run across all timer instances, not once
        /// per timer.
        /// </summary>
        private static bool _wasTimerEnd;
        private DateTime _unlockTime;

        private void OnEnable()
        {
            // LastServerTime is in milliseconds since the Unix epoch; ToLocalTime treats the
            // Unspecified-kind epoch date as UTC. A local server time of 22:30:15 gives an unlock
            // at the next midnight and a display of 01:29:45.
            _serverLocalTime = (new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(Dramevio.PreSchool.Blocker.ProgressBlocker.Instance.LastServerTime))
                .ToLocalTime();
            _unlockTime = _serverLocalTime.Date.AddDays(1);
            StartCoroutine(UpdateTimer());
        }

        private IEnumerator UpdateTimer()
        {
            while (gameObject.activeSelf)
            {
                var timespan = GetPackageUnlockTime();
                if (timespan.TotalMilliseconds <= 0)
                    break;

                // Showing only Hours, not total hours, is enough because the remaining span is
                // always under one day.
                _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", timespan.Hours, timespan.Minutes, timespan.Seconds);
                yield return new WaitForSeconds(1);
                // The clock advances by one second per tick instead of reading the server time
                // again.
                _serverLocalTime = _serverLocalTime.AddSeconds(1);
            }

            var wasTimerEnd = _wasTimerEnd;
            _wasTimerEnd = true;
            if (OnTimerEnd != null && !wasTimerEnd)
                OnTimerEnd();
        }

        private TimeSpan GetPackageUnlockTime()
        {
            return _unlockTime - _serverLocalTime;
        }
    }

}
