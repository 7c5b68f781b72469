/*
 * Base for the result rows. A click hands a clip list to LoadAndPlay, which downloads each clip,
 * sums their lengths, reports the list to the owner through _onAudioActivated, and switches to
 * NowPlayed. A coroutine started on enable turns elapsed time into the fill of a progress bar and
 * returns to ReadyToPlay once the summed length has passed. No sound is played in this class; it
 * only passes the list to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Dramevio.Common.DataManagment;
using Dramevio.Core;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsUserBaseWord : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Image _fillImage;
        [SerializeField] protected UnityEngine.UI.Button _playAudioButton;
        [SerializeField] private BestResultsPlayButton _bestResultsPlayButton;

        /// <summary>
        /// Total expected playback time in milliseconds, summed by CalcAudioLength.
        /// </summary>
        private ulong _audioLength = 0;
        private ulong _currentPlayingProgress = 0;
        private ulong _startPlayingTime = 0;

        protected System.Action<List<string>, bool> _onAudioActivated;
        protected System.Action _onStopPlayback;

        protected enum PlayState
        {
            ReadyToPlay = 0,
            NowPlayed,
        }

        protected PlayState _playState;

        /// <summary>
        /// Unity stops a component's coroutines when its GameObject is deactivated, so the progress
        /// loop is restarted on each enable.
        /// </summary>
        public void OnEnable()
        {
            StartCoroutine(CalculateProgress());
        }

        public void ResetProgress()
        {
            _bestResultsPlayButton.SetPlaying(false);
            _fillImage.fillAmount = 0;
            _playState = PlayState.ReadyToPlay;
        }

        protected IEnumerator LoadAndPlay(List<string> allAudio, bool showAnimation)
        {
            List<string> checkedAudios = new List<string>();

            bool loaderShowed = false;
            _audioLength = 0;
            foreach (var audio in allAudio)
            {
                var host = DramevioFileUtils.GetHostFromURL(audio);
                var url = DramevioFileUtils.GetUrlWithoutHost(audio);

                // One bad entry aborts the whole list. The spinner is hidden if it was shown, no
                // callback fires, and the state stays ReadyToPlay.
                if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(url))
                {
                    if (loaderShowed) App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    yield break;
                }

                checkedAudios.Add(audio);

                var rec = new BestResultsSoundsReceiver(url, host, url);

                // The spinner is shown once, on the first clip that isn't cached.
                if (!rec.IsCached && !loaderShowed)
                {
                    loaderShowed = true;
                    App.Instance.WindowManager.CurrentLoadingSpin.Show();
                }

                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
                {
                    rec
                }, DataLoadingType.Default));


                yield return CalcAudioLength(audio, showAnimation);
            }

            if (loaderShowed)
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }

            _onAudioActivated.Invoke(checkedAudios, showAnimation);

            // Timing starts only after every load finishes, so download time doesn't count toward
            // progress.
            _startPlayingTime = Timestamp.NowMilliseconds;
            _bestResultsPlayButton.SetPlaying(true);

            _playState = PlayState.NowPlayed;
        }


        IEnumerator CalcAudioLength(string url, bool showAnimation)
        {
            string soundName = DramevioFileUtils.GetUrlWithoutHost(url);
            // The length comes from a .wav stored beside the .bv name. If that file is missing or
            // fails to load, the clip adds nothing, and a total of 0 makes the next progress check
            // reset at once.
            string newSoundName = soundName.Replace(".bv", ".wav");

            if (File.Exists(DramevioFileUtils.PersistentDataPath + newSoundName))
            {
                WWW wwwWav = new WWW(DramevioFileUtils.PersistentDataPathWWW + newSoundName);
                yield return wwwWav;

                if (string.IsNullOrEmpty(wwwWav.error))
                {
                    var audioClip = wwwWav.GetAudioClip();
                    _audioLength += (ulong)(audioClip.length * 1000f);
                    if (showAnimation)
                    {
                        // Adds 600 ms per clip when animated, so two 2 s clips give 4000 + 1200 =
                        // 5200.
                        _audioLength += 600;
                    }

                }
            }
        }

        IEnumerator CalculateProgress()
        {
            while (true)
            {
                if (_playState == PlayState.NowPlayed)
                {
                    _currentPlayingProgress = Timestamp.NowMilliseconds - _startPlayingTime;

                    if (_currentPlayingProgress >= _audioLength)
                    {
                        ResetProgress();
                    }
                    else
                    {
                        // For example, 1300 ms into a 2600 ms total gives a fill of 0.5.
                        _fillImage.fillAmount = (float)_currentPlayingProgress / (float)_audioLength;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
