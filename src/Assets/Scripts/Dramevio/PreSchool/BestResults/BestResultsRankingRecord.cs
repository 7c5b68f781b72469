/*
 * A ranking row that shows position, name and points, and colors its background for the
 * highlighted player. Its play button hands all of the row's clips to the base class's loading and
 * progress logic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsRankingRecord : BestResultsUserBaseWord
    {
        [SerializeField] private UnityEngine.UI.Text _username;
        [SerializeField] private UnityEngine.UI.Text _points;

        [SerializeField] private UnityEngine.UI.Image _back;
        [SerializeField] private Color _commonPlayerBackgroundColor;
        [SerializeField] private Color _activePlayerBackgroundColor;

        public void Init(int index, string username, int points, bool highlighted, string host, List<string> audioclips, System.Action<List<string>, bool> onAudioActivated, System.Action onStopPlayback)
        {
            _onAudioActivated = onAudioActivated;
            _onStopPlayback = onStopPlayback;
            // The index is printed as given, so 3 shows as "3. " followed by the name.
            _username.text = index + ". " + username;
            _points.text = points.ToString();

            _playAudioButton.onClick.AddListener(() =>
            {
                // The host is prepended to each clip when the button is clicked, so host "h/" and
                // clip "a.bv" become "h/a.bv".
                OnPlayButtonClick(audioclips.Select((clip) => host + clip).ToList());
            });

            if (highlighted)
            {
                _back.color = _activePlayerBackgroundColor;
            }
            else
            {
                _back.color = _commonPlayerBackgroundColor;
            }



            // Starts in ReadyToPlay with an empty bar, so the first click plays.
            ResetProgress();
        }

        private void OnPlayButtonClick(List<string> audioClips)
        {
            if (_playState == PlayState.ReadyToPlay)
            {
                // The stop callback runs on every click, which stops any playback elsewhere first.
                // With an empty clip list, the click only stops.
                _onStopPlayback.Invoke();

                if (audioClips.Count > 0)
                {
                    StartCoroutine(LoadAndPlay(audioClips, false));
                }
            }
            else
            {
                _onStopPlayback.Invoke();
            }
        }

    }
}
