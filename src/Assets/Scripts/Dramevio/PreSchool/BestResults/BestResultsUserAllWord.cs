/*
 * A row that plays the whole list of the user's recordings in one go, with the per-clip animation
 * padding switched on, through the base class's loader.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsUserAllWord : BestResultsUserBaseWord
    {
        List<string> _userAudio = new List<string>();

        public void Init(List<string> userAudio, System.Action<List<string>, bool> onAudioActivated, System.Action onStopPlayback)
        {
            _userAudio = userAudio;
            _onAudioActivated = onAudioActivated;
            _onStopPlayback = onStopPlayback;

            _playAudioButton.onClick.AddListener(() =>
            {
                Play();
            });

            ResetProgress();
        }

        public void Play()
        {
            if (_playState == PlayState.ReadyToPlay)
            {
                _onStopPlayback.Invoke();
                // Passing true makes LoadAndPlay add 600 ms per clip and forwards showAnimation to
                // the activation callback.
                StartCoroutine(LoadAndPlay(_userAudio, true));
            }
            else
            {
                _onStopPlayback.Invoke();
            }

        }


    }
}
