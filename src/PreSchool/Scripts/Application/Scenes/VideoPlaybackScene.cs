/*
 * Plays a reward video, then navigates to the scene named in its context. DidLoad stops the music
 * and starts Load, which reads the context, shows the loading screen, and either starts
 * LoadAndPlayVideo or leaves at once when the reward has no video URL. LoadAndPlayVideo loads
 * scene data, fetches subtitles for jingle rewards, plays a cached file for the current quality or
 * else the web URL, and waits until playback starts or fails. A failed finish offers retry or
 * exit; a successful finish, the exit and the back button all go through the same scene mapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dramevio;
using Dramevio.Core;
using Dramevio.Core.Video.EasyMovieTexture;
using Dramevio.Common.Localization;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Caching;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Map;
using Dramevio.Core.Video;

public class VideoPlaybackScene : Dramevio.Core.Scene
{
    public const string SceneName = "video_player_scene";
	[SerializeField]
    private EasyMovieVideoPlayer _videoPlayer;
	[SerializeField]
	private Button _backButton;
	[SerializeField]
	private Text _subtitles;

	private bool _wasPlaybackError = false;
   
	private VideoPlaybackSceneContext.SceneToLoadAfterComplete _previousScene;
	private VideoPlaybackSceneContext _sceneContext;
	private VideoReward _videoReward;
	private string _topicID;
	private Coroutine _colorizeCoroutine;

	public override void DidLoad(NavigationContext context)
	{
		base.DidLoad(context);
        MusicPlaylistManager.StopPlaylist();
		StartCoroutine(Load(context));
    }

	private IEnumerator Load(NavigationContext context)
	{
		_backButton.onClick.AddListener(() => { this.OnBackButton(); });
		// The back button stays hidden until the player reports that the video started.
		this._backButton.gameObject.SetActive(false);

		// Params is expected to be a VideoPlaybackSceneContext; its fields are copied out for the
		// later navigation.
		_sceneContext = context.Params as VideoPlaybackSceneContext;
		_videoReward = _sceneContext.VideoReward;
		_previousScene = _sceneContext.SceneToLoad;
		_topicID = _sceneContext.TopicID;

		App.Instance.WindowManager.CurrentLoadingScreen.Show();
		if (_videoReward.VideoURL != null)
		{
			StartCoroutine(LoadAndPlayVideo());
		}
		else
		{
            OnEndVideoPlayback();
		}

		yield return true;
	}

	/// <summary>
	/// Returns true even when SceneToLoad matches none of the three values and nothing navigates.
	/// </summary>
	public override bool OnBackButton()
	{
		if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE)
        {
	        ReturnToVideoSelectScene();
		}
		else if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE)
		{
			ReturnToLessonSelectScene();
		}
        else if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.MAP_SCENE)
        {
            ReturnToMapScene();
        }
        return true;
	}

    private void ReturnToMapScene()
    {
        var sceneName = MapScene.SceneName;
        var context = new MapScene.MapSceneContext()
        {
            State = BaseLesson.ResultState.Complete
        };
        NavigationService.Navigate(sceneName, context);
    }

    private void ReturnToVideoSelectScene()
	{
        NavigationService.Navigate(FanSelectionScene.SceneName);
	}

	private void ReturnToLessonSelectScene()
	{
		var sceneName = LessonSelectScene.SceneName;
		// State is Complete when RewardIsNew is set, otherwise Unlocked.
		var context = new LessonSelectScene.LessonSelectSceneContext()
		{
			NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.REWARD_SCENE,
			TopicId = _topicID,
			LessonId = _videoReward.LessonId,
			State = _sceneContext.RewardIsNew ? LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete : LessonSelectScene.LessonSelectSceneContext.LevelResultState.Unlocked
		};
		NavigationService.Navigate(sceneName, context);
	}

    private IEnumerator LoadAndPlayVideo()
	{
		yield return StartCoroutine(AppDataProvider.LoadScene(this, _sceneContext));

		// Only jingle rewards fetch subtitles; for others subtitlesModel stays null and is passed
		// as such to Play.
		var jingleReward = _videoReward as JingleReward;
        SubtitlesModel subtitlesModel = null;
		if (jingleReward != null)
		{
            var subtitleReceiver = new SubtitlesReceiver(
                AppSettings.Instance.UserSettings.Language.ToString(),
                (sbM) => { subtitlesModel = sbM; },
                new[] { jingleReward.SubtitlesLocalizedDictionary }
            );
            // Reports the subtitle request to AnalyticsService before the load and again with the
            // success flag afterward.
            AnalyticsService.GetSubtitlesRequest(new AnalyticsService.RequestResultTemplate(),
                new Dictionary<string, object> { { "SubKey:", jingleReward.SubtitlesLocalizedDictionary } });
                yield return StartCoroutine(AppDataProvider.Load(new List<IReceiver> { subtitleReceiver }, DataLoadingType.CacheOrNetwork, (isSuccess) =>
                {
                    AnalyticsService.GetSubtitlesRequest(new AnalyticsService.RequestResultTemplate(isSuccess), null);
                }));
		}
		_backButton.enabled = false;
		_wasPlaybackError = false;
        _videoPlayer.Reset();
        _videoPlayer.OnVideoStarted += () =>
        {
            (App.Instance).WindowManager.CurrentLoadingScreen.Hide();
            this._backButton.gameObject.SetActive(true);
        };
        _videoPlayer.OnVideoFinished += VideoPlayer_OnVideoFinished;        
        
        string url = VideoResourceReceiver.GetVideoWebUrl(_videoReward.VideoURL);
        DbTableModelResources res = LocalDbManager.GetResource(VideoResourceReceiver.GetFileName(url) + AppSettings.Instance.UserSettings.VideoQuality);

        if (res != null)
        {
            _videoPlayer.Play("file://" + res.Path, subtitlesModel, SetSubtitles);
        }
        else
        {
            _videoPlayer.Play(url, subtitlesModel, SetSubtitles);
        }

        // Waits a frame at a time until the player is Playing or a finish handler has flagged an
        // error; only then are subtitles and the back button enabled.
        while (!_wasPlaybackError && _videoPlayer.CurrentState != EasyMovieVideoPlayer.State.Playing)
		{
            yield return null;
		}
        _subtitles.enabled = true;
        _backButton.enabled = true;
    }

    private void VideoPlayer_OnVideoFinished(bool isSuccess, MediaPlayerCtrl.MEDIAPLAYER_ERROR error)
    {
        OnVideoFinishedHandler(isSuccess, error.ToString());
    }

    private void OnVideoFinishedHandler(bool isSuccess, string error)
	{
        print("_subtitles.enabled = false");
        _subtitles.enabled = false;
        if (!isSuccess)
        {
            _wasPlaybackError = true;
            Debug.LogError(error);
            // Retry restarts the whole load coroutine and hides the dialog; Exit hides it and
            // leaves as after a normal finish.
            Dramevio.PreSchool.UI.Dialog.ShowTwoButtonDialog(
                LocalizationManager.GetString("talkingPetsUI", "network_error"),
                LocalizationManager.GetString("talkingPetsUI", "check_connection_message"),
                Dramevio.PreSchool.UI.Dialog.WindowStyle.Red,
                Dramevio.PreSchool.UI.Dialog.WindowIcon.SquareCloud,
                Dramevio.PreSchool.UI.Dialog.ButtonType.Retry,
                Dramevio.PreSchool.UI.Dialog.ButtonType.Exit,
                () => {
                    StartCoroutine(LoadAndPlayVideo());
                    App.Instance.WindowManager.HideWindow();
                },
                () => {
                    App.Instance.WindowManager.HideWindow();
                    OnEndVideoPlayback();
                });
        }
        else
        {
            OnEndVideoPlayback();
            _backButton.enabled = true;
        }
	}

    private void OnEndVideoPlayback()
    {
        // Releases the app-wide input blocker before navigating.
        App.Instance.InputBlocker.IsBlocked = false;
        if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE)
        {
            ReturnToVideoSelectScene();
        }
        else if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE)
        {
            ReturnToLessonSelectScene();
        }
        else if (_previousScene == VideoPlaybackSceneContext.SceneToLoadAfterComplete.MAP_SCENE)
        {
            ReturnToMapScene();
        }
    }

    /// <summary>
    /// Each new cue cancels the previous colouring coroutine, so only one line animates; an empty
    /// or zero-length cue just clears the text.
    /// </summary>
    private void SetSubtitles(SubtitleModel sm)
    {
        if (sm != null)
        {
            var timeDelta = sm.end - sm.start;
            _subtitles.text = string.Empty;
            if (timeDelta > 0 && sm.text.Length > 0)
            {
                if (_colorizeCoroutine != null)
                {
                    StopCoroutine(_colorizeCoroutine);
                    _colorizeCoroutine = null;
                }
                _colorizeCoroutine = StartCoroutine(ColorizeSubtitles(sm));
            }
        }
    }

    private IEnumerator ColorizeSubtitles(SubtitleModel sm)
    {
        if (sm != null)
        {
            // One more character turns green per step, spread evenly over the cue; for example, a
            // 3-character cue lasting 3 gives a step of 1.
            var stepTime = (sm.end - sm.start) / sm.text.Length;
            var stepCount = 1;
            while (stepCount <= sm.text.Length)
            {
                yield return new WaitForSeconds(stepTime);
                var colorizedPart = "<color=#00FF00>" + sm.text.Substring(0, stepCount) + "</color>";
                // On the last step the regular part is empty, so the whole line ends up green.
                var regularPart =  sm.text.Substring(stepCount, sm.text.Length - stepCount);
                _subtitles.text = colorizedPart + regularPart;
                stepCount++;
            }
        }
    }

    public class VideoPlaybackSceneContext
	{
		public VideoReward VideoReward;
		public SceneToLoadAfterComplete SceneToLoad;
		public string TopicID;
		public bool RewardIsNew;

		/// <summary>
		/// REWARD and LESSON_SELECT equal LESSON_SELECT_SCENE, so any check against it also matches
		/// them.
		/// </summary>
		public enum SceneToLoadAfterComplete
		{
			LESSON_SELECT_SCENE,
			FUN_SELECTION_SCENE,
            MAP_SCENE,
            REWARD = LESSON_SELECT_SCENE,
            LESSON_SELECT = LESSON_SELECT_SCENE
        }
	}
}
