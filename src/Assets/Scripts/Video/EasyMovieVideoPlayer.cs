/*
 * Wraps a MediaPlayerCtrl and exposes one started event, one finished event and a simple state.
 * Play loads the URL and moves to Loading. The player's OnReady callback then moves to Playing,
 * starts the subtitle coroutine and begins playback. Ending, errors, Stop and Reset move to End or
 * Idle. The subtitle coroutine exits on any such change.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.Core.Video.EasyMovieTexture
{
    public sealed class EasyMovieVideoPlayer : MonoBehaviour
    {
        public enum State
        {
            Idle = 0,
            Playing = 1,
            Loading = 2,
            End = 3,
        }

        public event System.Action OnVideoStarted;
        /// <summary>
        /// Raised with true when the clip ends or is stopped with a callback, and with false on a
        /// player error or a Reset that interrupts playback.
        /// </summary>
        public event VideoFinishHandler OnVideoFinished;

        [SerializeField]
        MediaPlayerCtrl _internalPlayer;
        SubtitlesModel _currentSubtitles = null;
        System.Action<SubtitleModel> _subtitleSetter;
        State _state = State.Idle;

        public State CurrentState
        {
            get
            {
                return _state;
            }
        }

        void Awake()
        {
            InitializeVideoPlayer();
        }



        void InitializeVideoPlayer()
        {
            // Hooks are added once, in Awake; subscribers are kept in this class's own events.
            _internalPlayer.OnVideoError += (c, descr) => OnVideoErrorHandlerInternal(c, descr);
            _internalPlayer.OnVideoFirstFrameReady += this.OnVideoPlayHandlerInternal;
            _internalPlayer.OnEnd += OnVideoStopHandlerInternal;
        }




        #region Event callers INTERNAL

        void OnVideoPlayHandlerInternal()
        {
            if (OnVideoStarted != null)
                OnVideoStarted();
        }

        void OnVideoErrorHandlerInternal(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorDescription)
        {
            _state = State.Idle;
            if (OnVideoFinished != null)
                OnVideoFinished(false, errorDescription);
        }

        void OnVideoStopHandlerInternal()
        {
            _state = State.End;
            if (OnVideoFinished != null)
                OnVideoFinished(true, MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
        }

        #endregion

        public float Volume
        {
            set
            {
                _internalPlayer.SetVolume(value);
            }
        }

        public void Play(string url, SubtitlesModel subtitles, System.Action<SubtitleModel> subtitleSetter)
        {
            Debug.Log("VideoPlayer Play " + url);

            // Loading is not refused, so a second Play while loading reloads and replaces OnReady.
            if (CurrentState == State.Playing)
            {
                Debug.LogError("VideoPlaying is currently playing! Stop or Reset before futher use!");
                return;
            }

            if (subtitles != null && subtitleSetter == null)
            {
                Debug.LogWarning("VideoPlayer player with Subtitles but without Subtitle Setter! Disabling subtitles!");
                subtitles = null;
            }

            _currentSubtitles = subtitles;
            _subtitleSetter = subtitleSetter;

            _internalPlayer.Load(url);
            _state = State.Loading;
            // Assigned with =, so it replaces any earlier ready callback.
            _internalPlayer.OnReady = () =>
            {
                _state = State.Playing;

                if (_currentSubtitles != null)
                {
                    // An empty model clears any caption left from the previous clip before polling
                    // starts.
                    subtitleSetter(new SubtitleModel());
                    CoroutinesManager.Async(SubtitlesUpdateCoroutine());
                }
                _internalPlayer.Play();
            };
        }

        public void PlayLocal(string url, SubtitlesModel subtitles, System.Action<SubtitleModel> subtitleSetter)
        {
            // The cache key is the file name plus the quality setting. A cached copy is played
            // from disk, otherwise the web URL is used.
            var res = Common.Caching.LocalDbManager.GetResource(Common.DataManagment.Receivers.VideoResourceReceiver.GetFileName(url) + AppSettings.Instance.UserSettings.VideoQuality);
            url = res != null ? "file://" + res.Path : Common.DataManagment.Receivers.VideoResourceReceiver.GetVideoWebUrl(url);
            Play(url, subtitles, subtitleSetter);
        }

        public void Reset(bool invokeStopCallback = false)
        {
            // Reports the interruption as a failure, which also sets Idle, so the later Stop below
            // is skipped.
            if (invokeStopCallback && CurrentState == State.Playing)
            {
                _internalPlayer.Stop();
                OnVideoErrorHandlerInternal(MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNSUPPORTED);
            }

            // Every subscriber is dropped, so callers must subscribe again after Reset.
            OnVideoStarted = null;
            OnVideoFinished = null;

            if (_state != State.Idle)
            {
                _state = State.Idle;
                _internalPlayer.Stop();
            }
        }

        public void Stop(bool invokeStopCallback = true)
        {
            // Only Playing can be stopped; while Loading this logs and returns, and Reset must be
            // used instead.
            if (CurrentState != State.Playing)
            {
                Debug.LogError("VideoPlayer is already idle!");
                return;
            }

            if (invokeStopCallback)
                OnVideoStopHandlerInternal();
            else
                _state = State.Idle;

            _internalPlayer.Stop();
        }

        IEnumerator SubtitlesUpdateCoroutine()
        {
            SubtitleModel currentSub = null;

            while (_state == State.Playing)
            {
                // The seek position is in milliseconds, so 12500 becomes 12.5 seconds.
                float pos = (float)_internalPlayer.GetSeekPosition() / 1000f;
                SubtitleModel sm = _currentSubtitles.GetActualSub(pos);
                // Reference comparison, so the setter runs only when the caption changes, with
                // null in gaps.
                if (sm != currentSub)
                {
                    _subtitleSetter(sm);
                    currentSub = sm;
                }
                yield return null;
            }
        }
    }
}
