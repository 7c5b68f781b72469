using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.DataManagment;
using Dramevio.Core.Video;
using Dramevio.Core.Video.EasyMovieTexture;
using Dramevio.PreSchool.UI;
using Dramevio.Core;

public class VideoPlaybackController : MonoBehaviour
{
	[SerializeField]
	private EasyMovieVideoPlayer _videoPlayer;

	private UnityEngine.UI.Text _subtitles;

	private bool _wasPlaybackError;

	private string _videoRewardURL;
	private string _videoRewardSubs;
	private Coroutine _colorizeCoroutine;

	public void Init(string rewUrl, string subs, UnityEngine.UI.Text subTex)
	{
		_videoRewardURL = rewUrl;
		_videoRewardSubs = subs;
		_subtitles = subTex;
	}

	public IEnumerator LoadAndPlayVideo()
	{
		App.Instance.WindowManager.CurrentLoadingSpin.Show();
		_wasPlaybackError = false;
		_subtitles.enabled = false;

		SubtitlesModel subtitlesModel = null;
		if (!string.IsNullOrEmpty(_videoRewardSubs))
		{
			if (subtitlesModel == null)
			{
				var subtitleReceiver = new SubtitlesReceiver(AppSettings.Instance.UserSettings.Language.ToString(),
												sbM => subtitlesModel = sbM,
												new[] {_videoRewardSubs});
				var resData = new AnalyticsService.RequestResultTemplate();
				var param = new Dictionary<string, object>() {{"SubKey:", _videoRewardSubs}};
				AnalyticsService.GetSubtitlesRequest(resData, param);
				yield return StartCoroutine(AppDataProvider.Load(new List<IReceiver>() {subtitleReceiver}, DataLoadingType.Internet, (bool isSuccess) =>
				{
					AnalyticsService.GetSubtitlesRequest(new AnalyticsService.RequestResultTemplate(isSuccess));
				}));
			}
			_subtitles.enabled = true;
		}
		_videoPlayer.Reset();
		_videoPlayer.OnVideoStarted += () => { App.Instance.WindowManager.CurrentLoadingSpin.Hide(); };
		_videoPlayer.OnVideoFinished += VideoPlayer_OnVideoFinished;
		var url = string.Empty;
		#if UNITY_ANDROID || UNITY_STANDALONE_ANDROID || UNITY_IOS   || UNITY_STANDALONE_IOS
		if (string.IsNullOrEmpty(url))
		{
			url = VideoResourceReceiver.GetVideoWebUrl(_videoRewardURL);
		}
		var fileName = VideoResourceReceiver.GetFileName(url);
		var res = LocalDbManager.GetResource(fileName + AppSettings.Instance.UserSettings.VideoQuality);
		if (res != null)
			_videoPlayer.Play("file://" + res.Path, subtitlesModel, SetSubtitles);
		else
			_videoPlayer.Play(url, subtitlesModel, SetSubtitles);
		#else
		if (string.IsNullOrEmpty(url))
		{
			url = _videoRewardURL;
		}
		_videoPlayer.PlayLocal(url, subtitlesModel, SetSubtitles);
		#endif
		while (!_wasPlaybackError && _videoPlayer.CurrentState != EasyMovieVideoPlayer.State.End)
		{
			yield return null;
		}

		print("Before end");
	}

	private void VideoPlayer_OnVideoFinished(bool isSuccess, MediaPlayerCtrl.MEDIAPLAYER_ERROR error)
	{
		OnVideoFinishedHandler(isSuccess, error.ToString());
	}

	private void OnVideoFinishedHandler(bool isSuccess, string error)
	{
		_subtitles.enabled = false;
		if (!isSuccess)
		{
			Debug.LogError(error);
			Dialog.ShowTwoButtonDialog(LocalizationManager.GetString("talkingPetsUI",
				"network_error"), LocalizationManager.GetString(
				"talkingPetsUI", "check_connection_message"), Dialog.WindowStyle.Red,
				Dialog.WindowIcon.SquareCloud, Dialog.ButtonType.Retry, Dialog.ButtonType.Exit,
			() =>
			{
				StartCoroutine(LoadAndPlayVideo());
				App.Instance.WindowManager.HideWindow();
			}, () =>
			{
				_wasPlaybackError = true;
				App.Instance.WindowManager.HideWindow();
				OnEndVideoPlayback();
			}
			);
		}
		else
		{
			OnEndVideoPlayback();
		}
	}

	private void OnEndVideoPlayback()
	{
		App.Instance.InputBlocker.IsBlocked = false;
	}

	private void SetSubtitles(SubtitleModel sm)
	{
		if (sm != null)
		{
			float stime = sm.end - sm.start;
			_subtitles.text = string.Empty;
			if (stime > 0 && sm.text.Length > 0)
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
			float subLength = sm.end - sm.start;
			yield return ShowSubtitles(_subtitles, sm.text, subLength);
		}
	}

	public static IEnumerator ShowSubtitles(UnityEngine.UI.Text subtitles, string text, float time)
	{
		subtitles.text = string.Empty;

		var stepTime = time / text.Length;
		int stepCount = 1;

		float t = Time.fixedTime;
		while (stepCount <= text.Length)
		{
			yield return new WaitForSeconds(stepTime);

			stepCount = (int)((Time.fixedTime - t) / stepTime);

			if (stepCount > text.Length)
			{
				break;
			}

			var colorizedPart = "<color=#00FF00>" + text.Substring(0, stepCount) + "</color>";
			var regularPart = text.Substring(stepCount, text.Length - stepCount);
			subtitles.text = colorizedPart + regularPart;

			stepCount++;
		}

		subtitles.text = string.Empty;
	}
}
