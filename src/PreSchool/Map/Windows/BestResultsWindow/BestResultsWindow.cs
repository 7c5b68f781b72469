/*
 * Shows a lesson's best-results window with two tabs: the user's per-word scores and a global
 * ranking for the lesson. Init fills both tabs from the two server responses, sizes their scroll
 * views and starts PlayingAudio, a coroutine that runs for the window's lifetime. The word and
 * ranking widgets get ReloadAudioQueue and StopPlayback as callbacks, so they share one queue and
 * one AudioSource. Each clip is played as a local .wav file. Share writes profile and server
 * fields into the lesson result, uploads it, and on success posts a link through WeChat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.PreSchool.Network;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.BestResults
{
	public class BestResultsWindow : AnimatedWindow
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _userName;
		[SerializeField] private Text _averageScore;
		[SerializeField] private RawImage _topicIcon;
		[SerializeField] private AudioSource _audioSource;
		[SerializeField] private Button _tab1Button;
		[SerializeField] private GameObject _tab1Content;
		[SerializeField] private GameObject _tab1BottomPanel;
		[SerializeField] private Button _tab2Button;
		[SerializeField] private GameObject _tab2Content;
		[SerializeField] private Button _shareButton;

		/// <summary>
		/// Kept after Init so Share can fill in and upload the entry for _lessonId.
		/// </summary>
		private GetLessonResultResponse _getLessonResultResponse;
		private string _lessonId;
		/// <summary>
		/// Filled with each word's user audio in InitUserWords; entries are appended, never
		/// cleared.
		/// </summary>
		private List<string> _userAudioList = new List<string>();
		/// <summary>
		/// Written by ReloadAudioQueue and StopPlayback and read by the PlayingAudio coroutine.
		/// Entries are clip URLs played in order.
		/// </summary>
		private Queue<string> _audioQueue = new Queue<string>();

		/// <summary>
		/// Row heights in UI units used to size the scroll content. For example, 7 words give 7 *
		/// 113 = 791.
		/// </summary>
		private const float WORD_ELEMENT_HEIGHT = 113f;
		private const float RANKING_ELEMENT_HEIGHT = 104.35f;

		#region User results

		[Header("User results")]
		[SerializeField] private RectTransform _wordsContainer;
		[SerializeField] private ScrollRect _wordsScrollRect;
		[SerializeField] private List<BestResultsAnimatedImage> _animatedImages;
		[SerializeField] private List<BestResultsUserWord> _userWords;
		[SerializeField] private BestResultsUserAllWord _userAllWords;
		[SerializeField] private GameObject _userResultScrollBar;
		/// <summary>
		/// Scrolling and the scroll bar turn on only above this count: 5 words stay fixed, 6
		/// scroll.
		/// </summary>
		private const int MAX_WORDS_WITHOUT_SCROLL = 5;

		/// <summary>
		/// Holds one word's data between reading the response and passing it to the slot widgets.
		/// </summary>
		private struct TmpUserWord
		{
			public Texture2D texture;
			public string word;
			public int points;
			public string etalonAudio;
			public string userAudio;
		}

		#endregion

		#region Global ranking

		[Header("Global ranking")]
		[SerializeField] private RectTransform _globalRankingContainer;
		[SerializeField] private ScrollRect _rankingScrollRect;
		[SerializeField] private List<BestResultsRankingRecord> _globalRankingRecords;
		[SerializeField] private GameObject _globalRunkingScrollBar;
		/// <summary>
		/// Up to 6 records are shown without scrolling, and 7 or more enable it.
		/// </summary>
		private const int MAX_RECORDS_WITHOUT_SCROLL = 6;

		/// <summary>
		/// Holds one ranking row between reading the response and passing it to the record widgets.
		/// </summary>
		private struct TmpGlobalRanking
		{
			public string username;
			public string asrAudioBaseURL;
			public int points;
			public bool highlighted;
			public List<string> audioclips;
		}

		#endregion

		/// <summary>
		/// Set by each ReloadAudioQueue call. It tells PlayingAudio whether to animate the matching
		/// image for each clip.
		/// </summary>
		private bool _showAnimation;
		/// <summary>
		/// Invoked from OnDestroy, so the caller is notified however the window is closed.
		/// </summary>
		private Action _onFinish;
		
		/// <summary>
		/// Holds the music volume from before the window opened, so OnDisable can restore it.
		/// </summary>
		private float _oldVolume = 1.0f;

		private void OnEnable()
		{
			_oldVolume = UnitySingleton<App>.Instance.AudioManager.MusicChannel.Volume;
			// Music drops to a tenth while the window is active. For example, 0.8 becomes 0.08 and
			// is set back to 0.8 in OnDisable.
			UnitySingleton<App>.Instance.AudioManager.MusicChannel.Volume *= 0.1f;
		}

		private void OnDisable()
		{
			UnitySingleton<App>.Instance.AudioManager.MusicChannel.Volume = _oldVolume;
		}

		/// <summary>
		/// Must run while the object is active, because it starts coroutines. Lesson details is the
		/// opening tab.
		/// </summary>
		public void Init(string lessonId, GetLessonResultResponse getLessonResultResponse, GetTopLessonResultResponse getTopLessonResultResponse, Action onFinish)
		{
			_lessonId = lessonId;
			_onFinish = onFinish;
			_title.text = GetWindowTitle(_lessonId);

			_getLessonResultResponse = getLessonResultResponse;
			string username;
			// The nickname is used when set, and otherwise the login username. The chosen name is
			// also what marks the user's row in the ranking scroll.
			if (string.IsNullOrEmpty(AppSettings.Instance.UserProfile.NickName))
			{
				username = AppSettings.Instance.AuthSettings.Username;
			}
			else
			{
				var userName = AppSettings.Instance.UserProfile.NickName;
				_userName.text = userName;
				username = userName;
			}

			if (_getLessonResultResponse != null && _getLessonResultResponse.lessonResults != null && _getLessonResultResponse.lessonResults.Count > 0)
			{
				// The average score and words come from the entry keyed by this lesson id.
				_averageScore.text = LocalizationManager.GetString("talkingPetsUI", "best_results_average_score") + " " + _getLessonResultResponse.lessonResults[_lessonId].outroscore;
				InitUserWords(_getLessonResultResponse.lessonResults[_lessonId].resultTeachables);
			}
			else
			{
				_averageScore.text = string.Empty;
				InitUserWords(null);
			}

			if (getTopLessonResultResponse != null && getTopLessonResultResponse.lessonTopResults != null && getTopLessonResultResponse.lessonTopResults.Count > 0)
				InitGlobalRanking(getTopLessonResultResponse.lessonTopResults, username);
			else
				InitGlobalRanking(null, username);

			_userName.text = username;

			_tab1Button.gameObject.SetActive(false);
			_tab2Button.gameObject.SetActive(true);
			// Only one tab button is visible at a time. It switches to the other tab and then
			// hides itself.
			_tab1Button.onClick.AddListener(SwitchToLessonDetails);
			_tab2Button.onClick.AddListener(SwitchToGlobalRanking);
			_tab1Content.SetActive(true);
			_tab1BottomPanel.SetActive(true);
			_tab2Content.SetActive(false);

			// The share button appears only when WeChat sign-in is allowed and the app is
			// installed.
			_shareButton.gameObject.SetActive(WeChatEnabled());
			// Removing the handler first keeps Share from being attached twice if Init runs again.
			_shareButton.onClick.RemoveListener(Share);
			_shareButton.onClick.AddListener(Share);
			
			// The icon is looked up through the lesson's topic, the same route GetWindowTitle
			// uses.
			_topicIcon.texture = MapIconsData.Instance.GetTopicData(UnitySingleton<App>.Instance.MapModel.GetTopicByLessonId(_lessonId).Id).TopicIcon;
			StartCoroutine(PlayingAudio());
		}

		private void OnDestroy()
		{
			if (_onFinish != null) _onFinish();
		}
		
		private bool WeChatEnabled()
		{
			return AppConfig.Instance.AllowedAuthMethods.WeChat && UnitySingleton<App>.Instance.WeChatController.IsWeChatInstalled();
		}

		private void SwitchToLessonDetails()
		{
			_tab1Button.gameObject.SetActive(false);
			_tab2Button.gameObject.SetActive(true);
			_tab1Content.SetActive(true);
			_tab1BottomPanel.SetActive(true);
			_tab2Content.SetActive(false);
		}

		private void SwitchToGlobalRanking()
		{
			_tab1Button.gameObject.SetActive(true);
			_tab2Button.gameObject.SetActive(false);
			_tab1Content.SetActive(false);
			_tab1BottomPanel.SetActive(false);
			_tab2Content.SetActive(true);
		}

		private string GetWindowTitle(string lessonID)
		{
			// The title is the localized "topicName" string with the topic id appended.
			var topicOnWindowID = UnitySingleton<App>.Instance.MapModel.GetTopicByLessonId(lessonID).Id;

			return LocalizationManager.GetString("packages", "topicName" + topicOnWindowID);
		}

		/// <summary>
		/// Slots come from the serialized _userWords list. Response words beyond the slot count are
		/// not shown, but they still count toward the content height. _animatedImages is indexed in
		/// step with _userWords.
		/// </summary>
		private void InitUserWords(List<UserOutroJson.UserTeachableEntry> techables)
		{
			List<TmpUserWord> userWords = new List<TmpUserWord>();
			if (techables != null)
			{
				foreach (UserOutroJson.UserTeachableEntry techable in techables)
				{
					TmpUserWord tmpUserWord = new TmpUserWord();
					// The host is stripped from the image URL to form the resource key. An empty
					// key leaves the texture null.
					string imageKey = techable.image.GetUrlWithoutHost();
					tmpUserWord.texture = string.IsNullOrEmpty(imageKey)
						? null
						: UnitySingleton<ResourceManager>.Instance.GetResourceValue<Texture2D>(imageKey);
					tmpUserWord.word = techable.text;
					tmpUserWord.points = techable.asrtotalscore;
					tmpUserWord.etalonAudio = techable.audio;
					tmpUserWord.userAudio = techable.useraudio;
					userWords.Add(tmpUserWord);
					_userAudioList.Add(techable.useraudio);
				}
			}

			for (int i = 0; i < _userWords.Count; i++)
			{
				if (userWords.Count > i)
				{
					_animatedImages[i].gameObject.SetActive(true);
					_animatedImages[i].Init(userWords[i].texture, userWords[i].word, userWords[i].userAudio);
					_userWords[i].gameObject.SetActive(true);
					_userWords[i].Init(userWords[i].texture, userWords[i].word, userWords[i].points, userWords[i].etalonAudio, userWords[i].userAudio, ReloadAudioQueue, StopPlayback);
				}
				else
				{
					_userWords[i].gameObject.SetActive(false);
				}
			}
			
			// The "all words" control gets every user clip, in response order, or an empty list
			// when there are no words.
			_userAllWords.Init(
				techables != null ? techables.Select(t => t.useraudio).ToList() : new List<string>(), 
				ReloadAudioQueue,
				StopPlayback
			);
			
			// The content starts at the top. Scrolling is enabled only above
			// MAX_WORDS_WITHOUT_SCROLL.
			StartCoroutine(InitScrollView(_wordsScrollRect, _wordsContainer, new Vector2(0, 0), userWords.Count > MAX_WORDS_WITHOUT_SCROLL, userWords.Count * WORD_ELEMENT_HEIGHT, _userResultScrollBar));
			// Called after its Init so that its queue callbacks are already wired.
			_userAllWords.Play();
		}

		/// <summary>
		/// Applies size, then position, then the scroll state, yielding two frames between each
		/// step. Inertia is off until the end, so leftover velocity cannot move the content while
		/// it is being set. Inertia stays off whenever scrolling is disabled.
		/// </summary>
		private IEnumerator InitScrollView(ScrollRect scrollRect, RectTransform container, Vector2 pos, bool scrollEnabled, float contentHeight, GameObject scrollBar)
		{
			scrollRect.inertia = false;
			yield return null;
			yield return null;
			container.sizeDelta = new Vector2(0, contentHeight);
			yield return null;
			yield return null;
			container.anchoredPosition = pos;
			yield return null;
			yield return null;
			scrollRect.enabled = scrollEnabled;
			scrollRect.inertia = scrollEnabled;
			scrollBar.SetActive(scrollEnabled);
		}

		private void InitGlobalRanking(List<GetTopLessonResultResponse.LessonTopResult> ranking, string username)
		{
			List<TmpGlobalRanking> rankingRecords = new List<TmpGlobalRanking>();
			// Counts records so userStep ends as the index of the last record whose name equals
			// username. If there is no match, it stays 0, which is the top of the list.
			var step = 0;
			int userStep = 0;
			if (ranking != null)
			{
				foreach (GetTopLessonResultResponse.LessonTopResult record in ranking)
				{
					TmpGlobalRanking tmpGlobalRanking = new TmpGlobalRanking();

					tmpGlobalRanking.username = record.name;
					tmpGlobalRanking.asrAudioBaseURL = record.asrAudioBaseURL;
					tmpGlobalRanking.points = record.score;
					// The highlight comes from the server's own flag, not from the name comparison
					// below.
					tmpGlobalRanking.highlighted = record.own;
					tmpGlobalRanking.audioclips = record.audios;
					rankingRecords.Add(tmpGlobalRanking);
					if (tmpGlobalRanking.username == username)
						userStep = step;
					step++;
				}
			}

			for (int i = 0; i < _globalRankingRecords.Count; i++)
			{
				if (rankingRecords.Count > i)
				{
					_globalRankingRecords[i].gameObject.SetActive(true);
					// Rank is the slot index plus one, so the first record is shown as 1.
					_globalRankingRecords[i].Init(i + 1, rankingRecords[i].username, rankingRecords[i].points,
						rankingRecords[i].highlighted, rankingRecords[i].asrAudioBaseURL,
						rankingRecords[i].audioclips, ReloadAudioQueue, StopPlayback);
				}
				else
				{
					_globalRankingRecords[i].gameObject.SetActive(false);
				}
			}

			bool scrollEnabled = rankingRecords.Count > MAX_RECORDS_WITHOUT_SCROLL;
			// The list is scrolled so the user's row is at the top. For example, with the user at
			// index 3 the y offset is 3 * 104.35 = 313.05.
			StartCoroutine(InitScrollView(_rankingScrollRect, _globalRankingContainer, new Vector2(0, userStep * RANKING_ELEMENT_HEIGHT), scrollEnabled, rankingRecords.Count * RANKING_ELEMENT_HEIGHT, _globalRunkingScrollBar));
		}

		/// <summary>
		/// Passed to every widget. It halts the current clip, drops the queued ones, and resets
		/// every progress display and image animation.
		/// </summary>
		private void StopPlayback()
		{
			_audioSource.Stop();
			_audioQueue.Clear();

			foreach (BestResultsUserWord bestResultsUserWord in _userWords)
			{
				bestResultsUserWord.ResetProgress();
			}
			_userAllWords.ResetProgress();
			foreach (BestResultsRankingRecord bestResultsRankingRecord in _globalRankingRecords)
			{
				bestResultsRankingRecord.ResetProgress();
			}
			foreach (BestResultsAnimatedImage animatedImage in _animatedImages)
			{
				animatedImage.ResetAnimation();
			}
		}

		/// <summary>
		/// Replaces the queue instead of appending to it. Stopping the source ends WaitAudio's
		/// wait, so the clip that was playing ends early and PlayingAudio moves on to the new list.
		/// </summary>
		private void ReloadAudioQueue(List<string> list, bool showAnimation)
		{
			_showAnimation = showAnimation;
			_audioQueue.Clear();
			if (list != null)
			{
				foreach (string l in list)
				{
					_audioQueue.Enqueue(l);
				}
			}
			_audioSource.Stop();
		}

		/// <summary>
		/// Polls the queue once per frame while it is empty. Empty clip names are dequeued and
		/// skipped.
		/// </summary>
		private IEnumerator PlayingAudio()
		{
			while (true)
			{
				if (_audioQueue.Count > 0)
				{
					string clipName = _audioQueue.Dequeue();
					if (!string.IsNullOrEmpty(clipName))
					{
						BestResultsAnimatedImage animatedImage = null;
						if (_showAnimation)
						{
							// The image is matched by its user audio URL, the same value the image
							// received in InitUserWords.
							animatedImage = _animatedImages.Find(img => img.UserAudio == clipName);
							animatedImage.StartShowingAnimation();
							// The 0.3 second pauses let the image's show and finish animations run
							// before and after the clip.
							yield return new WaitForSeconds(0.3f);
						}
						yield return PlaySound(clipName);
						if (animatedImage != null)
						{
							animatedImage.FinishShowingAnimation();
							yield return new WaitForSeconds(0.3f);
						}
					}
				}
				else
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}

		// Волнует только момент окончания проигрывания.
		// Начало проигрывания как такого не засекается.

		private IEnumerator PlaySound(string url)
		{
			// The host is stripped from the URL and ".bv" is swapped for ".wav", so "voice/12.bv"
			// becomes "voice/12.wav" under the persistent data path.
			string soundName = url.GetUrlWithoutHost();
			var newSoundName = soundName.Replace(".bv", ".wav");
			// If the local file is missing, playback is skipped silently and the next queued clip
			// follows.
			if (!File.Exists(DramevioFileUtils.PersistentDataPath + newSoundName))
				yield break;
			
			var wwwWav = new WWW(DramevioFileUtils.PersistentDataPathWWW + newSoundName);
			yield return wwwWav;

			// On a load error, only a warning is logged and nothing plays.
			if(string.IsNullOrEmpty(wwwWav.error))
			{
				var clip = wwwWav.GetAudioClip();
				yield return WaitAudio(clip);
			}
			else
			{
				Debug.LogWarning(wwwWav.error);
			}
		}
		
		/// <summary>
		/// Waits frame by frame until the source stops. That happens at the clip's end or on a Stop
		/// call from ReloadAudioQueue or StopPlayback.
		/// </summary>
		private IEnumerator WaitAudio(AudioClip clip)
		{
			if (clip != null)
			{
				_audioSource.clip = clip;
				_audioSource.Play();
				while (_audioSource.isPlaying)
				{
					yield return null;
				}
			}
			else
			{
				Debug.LogWarning("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
				yield break;
			}
		}

		private void Share()
		{
			// Does nothing when there is no lesson result to share.
			if (_getLessonResultResponse == null || _getLessonResultResponse.lessonResults == null || _getLessonResultResponse.lessonResults.Count == 0)
				return;
			var topicId = UnitySingleton<App>.Instance.MapModel.GetTopicByLessonId(_lessonId).Id;
			var packageId = UnitySingleton<App>.Instance.MapModel.GetPackageByTopic(topicId).Id;

			// These assignments change the stored response entry itself. The same object is then
			// handed to the receiver and uploaded.
			_getLessonResultResponse.lessonResults[_lessonId].summary_weighting = 0;
			_getLessonResultResponse.lessonResults[_lessonId].userId = AppSettings.Instance.AuthSettings.UserID;
			_getLessonResultResponse.lessonResults[_lessonId].description = "description";
			_getLessonResultResponse.lessonResults[_lessonId].packageId = packageId;
			_getLessonResultResponse.lessonResults[_lessonId].packageShortName = LocalizationManager.GetString("talkingPetsUI", "package_name_short_" + packageId);
			_getLessonResultResponse.lessonResults[_lessonId].topicId = topicId;
			
			_getLessonResultResponse.lessonResults[_lessonId].userName = AppSettings.Instance.UserProfile.UserName;
			_getLessonResultResponse.lessonResults[_lessonId].nickName = AppSettings.Instance.UserProfile.NickName;
			_getLessonResultResponse.lessonResults[_lessonId].schoolName = AppSettings.Instance.UserProfile.SchoolName;
			_getLessonResultResponse.lessonResults[_lessonId].className = AppSettings.Instance.UserProfile.ClassName;
			_getLessonResultResponse.lessonResults[_lessonId].photoUrl = AppSettings.Instance.UserProfile.PhotoUrl;

			_getLessonResultResponse.lessonResults[_lessonId].mediaHost = UnitySingleton<App>.Instance.ServerInfo.mediaHost;
			_getLessonResultResponse.lessonResults[_lessonId].topicImagesFolder2 = UnitySingleton<App>.Instance.ServerInfoExtended.imageFolders.topicImagesFolder2;
			_getLessonResultResponse.lessonResults[_lessonId].topicImagesType2 = UnitySingleton<App>.Instance.ServerInfoExtended.imageFolders.topicImagesType2;

			var shareReportReceiver = new ShareReportReceiver(_getLessonResultResponse.lessonResults[_lessonId]);
			UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
			// The request runs on the CoroutinesManager, not on this window. The spinner stays
			// visible until Result runs.
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<Common.DataManagment.IReceiver>(){shareReportReceiver}, Dramevio.Common.DataManagment.DataLoadingType.Download, Result));
			
			void Result(bool b)
			{
				UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
				var responce = shareReportReceiver.Responce;
				// Only a non-null response whose Result is exactly "Success" leads to sharing.
				if (responce != null && responce.Result == "Success")
				{
					Debug.Log("ShareReportResponse Success");
					AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(true), null);
						
					Texture2D icon = MapIconsData.Instance.GetTopicData(UnitySingleton<App>.Instance.MapModel.GetTopicByLessonId(_lessonId).Id).TopicIcon as Texture2D;
					// The topic icon is resized to 100 by 100 before it is passed to ShareLink as
					// the link image.
					var iconResized = TextureResizer.Resize(icon, 100, 100);
					// The link is the SNS host plus a viewer path, with the shareSessionId
					// returned by the upload added as a query parameter.
					var link = UnitySingleton<App>.Instance.ServerInfo.snsHost + "/cloudapp006/plugins/lessonOutroViewer/index.html?resultsMode=shareResult&shareSessionId=" + responce.shareSessionId;
					var title = string.Format(LocalizationManager.GetString("talkingPetsUI", "sharing_message_title"), GetWindowTitle(_lessonId));
					var description = string.Format(LocalizationManager.GetString("talkingPetsUI", "sharing_message_description"), _getLessonResultResponse.lessonResults[_lessonId].outroscore);
					AnalyticsService.ShareEvent(AppSettings.Instance.AuthSettings.UserID, "Best Result", link);
					UnitySingleton<App>.Instance.WeChatController.ShareLink(false, iconResized, title, description, link);
				}
				else
				{
					Debug.Log("ShareReportResponse failed");
					AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(false, "Best Result", "Empty or wrong response"), null);
					{
						// On failure, the error dialog's OK button hides the current window
						// through the window manager.
						Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => { UnitySingleton<App>.Instance.WindowManager.HideWindow(); });
					}
				}
			}
		}
	}
}
