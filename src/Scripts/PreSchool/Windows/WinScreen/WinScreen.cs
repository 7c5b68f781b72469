/*
 * Shows a lesson result: topic title and icon, user name, average score and one animated image per
 * recorded word, and plays the user's recordings through a single AudioSource. A coroutine started
 * in Init drains a queue of audio names, which BestResultsUserAllWord refills or clears through
 * the ReloadAudioQueue and StopPlayback callbacks. Sharing first uploads the filled-in result
 * object through AppDataProvider, and only on a Success response builds a link and passes it to
 * the WeChat controller. The finish callback runs when the window is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio.Common;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.PreSchool.Network;

namespace Dramevio.PreSchool.BestResults {
    public class WinScreen : AnimatedWindow {

        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _userName;

        [SerializeField]
        private Text _averageScore;

        [SerializeField]
        private RawImage _topicIcon;

        [SerializeField]
        private List<BestResultsAnimatedImage> _animatedImages;

        [SerializeField]
        private Button _shareButton;

        [SerializeField]
        private AudioSource _audioSource;

        [SerializeField]
        private BestResultsUserAllWord _userAllWords;

        /// <summary>
        /// Names of recordings waiting to play; filled by ReloadAudioQueue, cleared by StopPlayback
        /// and consumed one at a time by PlayingAudio.
        /// </summary>
        private readonly Queue<string> _audioQueue = new Queue<string>();

        private string _lessonId;
        private UserOutroJson _outroJson;

        /// <summary>
        /// Called by OnDestroy, both from OnHide and when Unity destroys the object; OnHide nulls
        /// it right after, so a later destroy does not call it again.
        /// </summary>
        private Action _onFinish;

        public void Init(string lessonId, UserOutroJson outroJson, Action onFinish) {

            _lessonId = lessonId;
            _outroJson = outroJson;

            // The topic is resolved from the lesson id, and the title key is "topicName" plus that
            // id, e.g. topic 12 reads key topicName12 from the packages table.
            _title.text = LocalizationManager.GetString("packages", "topicName" + App.Instance.MapModel.GetTopicByLessonId(_lessonId).Id);
            _onFinish = onFinish;
            OnHide = () => { OnDestroy(); _onFinish = null; }; // the window manager keeps the window: it finishes on hiding
            // Score and word images appear only when the outro has at least one teachable;
            // otherwise the score is blank and the word list is initialised empty.
            if (_outroJson != null && _outroJson.resultTeachables != null && _outroJson.resultTeachables.Count > 0) {
                _averageScore.text = LocalizationManager.GetString("talkingPetsUI", "best_results_average_score") + " " + _outroJson.outroscore;

                InitUserWords(_outroJson.resultTeachables);
            }
            else {
                _averageScore.text = string.Empty;
                InitUserWords(null);
            }

            // Prefers the nickname and falls back to the login username.
            if (!string.IsNullOrEmpty(AppSettings.Instance.UserProfile.NickName)) {
                _userName.text = AppSettings.Instance.UserProfile.NickName;
            }
            else {
                _userName.text = AppSettings.Instance.AuthSettings.Username;
            }

            _topicIcon.texture = MapIconsData.Instance.GetTopicData(App.Instance.MapModel.GetTopicByLessonId(_lessonId).Id).TopicIcon;

            // Share writes into the outro object, so the button needs one to be present; it also
            // stays hidden unless the config allows WeChat and the app is installed.
            _shareButton.gameObject.SetActive(WeChatEnabled() && _outroJson != null);
            // Removing before adding keeps a single Share listener when Init runs again on the
            // same window.
            _shareButton.onClick.RemoveListener(Share);
            _shareButton.onClick.AddListener(Share);

            // The coroutine has no exit condition and runs until Unity stops it with the
            // component's GameObject.
            StartCoroutine(PlayingAudio());
        }

        private void OnDestroy() {
            if (_onFinish != null) {
                _onFinish();
            }
        }

        private bool WeChatEnabled() {
            return AppConfig.Instance.AllowedAuthMethods.WeChat && App.Instance.WeChatController.IsWeChatInstalled();
        }

        /// <summary>
        /// Teachable i is paired with _animatedImages[i], so the list needs at least as many
        /// entries as there are teachables; surplus images are left untouched.
        /// </summary>
        private void InitUserWords(List<UserOutroJson.UserTeachableEntry> techables) {
            if (techables != null) {
                for (var i = 0; i < techables.Count; i++) {
                    var imageResourceKey = DramevioFileUtils.GetUrlWithoutHost(techables[i].image);
                    // An empty key after stripping the host means no lookup is made and the image
                    // gets null.
                    var image = string.IsNullOrEmpty(imageResourceKey) ? null : ResourceManager.Instance.GetResourceValue<Texture2D>(imageResourceKey);

                    _animatedImages[i].gameObject.SetActive(true);
                    _animatedImages[i].Init(image, techables[i].text, techables[i].useraudio);
                }
            }

            // The word list is always initialised and started, with an empty audio list when there
            // are no teachables.
            var userAudios = techables != null ? techables.Select(t => t.useraudio).ToList() : new List<string>();
            _userAllWords.Init(userAudios, ReloadAudioQueue, StopPlayback);
            _userAllWords.Play();
        }

        private void Share() {

            var topicId = App.Instance.MapModel.GetTopicByLessonId(_lessonId).Id;
            var packageId = App.Instance.MapModel.GetPackageByTopic(topicId).Id;

            // Fills the shared outro object in place, so the upload carries user, school, package
            // and image-folder fields alongside the scores.
            _outroJson.summary_weighting = 0;
            _outroJson.userId = AppSettings.Instance.AuthSettings.UserID;
            _outroJson.description = "description";
            _outroJson.packageId = packageId;
            _outroJson.packageShortName = LocalizationManager.GetString("talkingPetsUI", "package_name_short_" + packageId);
            _outroJson.topicId = topicId;
            _outroJson.userName = AppSettings.Instance.UserProfile.UserName;
            _outroJson.nickName = AppSettings.Instance.UserProfile.NickName;
            _outroJson.schoolName = AppSettings.Instance.UserProfile.SchoolName;
            _outroJson.className = AppSettings.Instance.UserProfile.ClassName;
            _outroJson.photoUrl = AppSettings.Instance.UserProfile.PhotoUrl;
            _outroJson.mediaHost = App.Instance.ServerInfo.mediaHost;
            _outroJson.topicImagesFolder2 = App.Instance.ServerInfoExtended.imageFolders.topicImagesFolder2;
            _outroJson.topicImagesType2 = App.Instance.ServerInfoExtended.imageFolders.topicImagesType2;

            var shareReciever = new ShareReportReceiver(_outroJson);

            // The load callback hides the spinner on both the success and the failure branch.
            App.Instance.WindowManager.CurrentLoadingSpin.Show();

            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> {shareReciever}, DataLoadingType.Default,
                b => {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    var response = shareReciever.Responce;

                    // Only the exact string Success counts; a null response or any other result
                    // shows an error dialog whose Ok hides the window.
                    if (response != null && response.Result == "Success") {
                        Debug.Log("ShareReportResponse Success");
                        AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(true, null, null), null);

                        var topicIcon = MapIconsData.Instance.GetTopicData(App.Instance.MapModel.GetTopicByLessonId(_lessonId).Id).TopicIcon as Texture2D;

                        // The topic icon is scaled to 100 by 100 for the link thumbnail, and the
                        // link carries the shareSessionId returned by the server.
                        var thumbnail = TextureResizer.Resize(topicIcon, 100, 100);
                        var url = App.Instance.ServerInfo.snsHost + "/cloudapp006/plugins/lessonOutroViewer/index.html?resultsMode=shareResult&shareSessionId=" + response.shareSessionId;
                        // Title and description are localized format strings, filled with the
                        // topic name and the outro score.
                        var title = string.Format(LocalizationManager.GetString("talkingPetsUI", "sharing_message_title"),
                            LocalizationManager.GetString("packages", "topicName" + App.Instance.MapModel.GetTopicByLessonId(_lessonId).Id));
                        var message = string.Format(LocalizationManager.GetString("talkingPetsUI", "sharing_message_description"), _outroJson.outroscore);

                        AnalyticsService.ShareEvent(AppSettings.Instance.AuthSettings.UserID, "Win Screen", url);
                        App.Instance.WeChatController.ShareLink(false, thumbnail, title, message, url);
                    } else {
                        Debug.Log("ShareReportResponse failed");
                        AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(false, "Win Screen", @"Empty or wrong response"), null);

                        Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok,
                            () => { App.Instance.WindowManager.HideWindow(null, false); });
                    }
                }));
        }

        /// <summary>
        /// Stopping the source ends WaitAudio's loop, so PlayingAudio then finishes the current
        /// image's animation and, with the queue empty, idles.
        /// </summary>
        private void StopPlayback() {
            _audioSource.Stop();
            _audioQueue.Clear();

            _userAllWords.ResetProgress();

            foreach (var animatedImage in _animatedImages) {
                animatedImage.ResetAnimation();
            }
        }

        /// <summary>
        /// Replaces rather than appends: the queue is cleared first, and stopping the source ends
        /// the current clip, so the new list starts after the current entry's closing 0.3 s pause.
        /// </summary>
        private void ReloadAudioQueue(List<string> list, bool showAnimation) {
            _audioQueue.Clear();

            if (list != null) {
                foreach (var audio in list) {
                    _audioQueue.Enqueue(audio);
                }
            }

            _audioSource.Stop();
        }

        /// <summary>
        /// Each pass plays one name: the image whose UserAudio equals it starts animating, a 0.3 s
        /// pause follows, the clip plays to its end, the animation finishes, and another 0.3 s
        /// pause follows. Empty names are dequeued and skipped, and an empty queue waits one frame.
        /// </summary>
        private IEnumerator PlayingAudio() {

            while (true) {
                if (_audioQueue.Count > 0) {
                    var clipName = _audioQueue.Dequeue();
                    if (!string.IsNullOrEmpty(clipName)) {
                        var animatedImage = _animatedImages.Find(img => img.UserAudio == clipName);
                        animatedImage.StartShowingAnimation();
                        yield return new WaitForSeconds(0.3f);
                        yield return PlaySound(clipName);
                        animatedImage.FinishShowingAnimation();
                        yield return new WaitForSeconds(0.3f);
                    }
                }
                else {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        private IEnumerator PlaySound(string url) {
            var soundName = DramevioFileUtils.GetUrlWithoutHost(url);
            // The stored file is read with .bv swapped for .wav, so a path ending word.bv is read
            // as word.wav under the persistent data path; if that file is missing, the step ends
            // without playing.
            var newSoundName = soundName.Replace(".bv", ".wav");

            if (!File.Exists(DramevioFileUtils.PersistentDataPath + newSoundName)) {
                yield break;
            }

            // Loads through WWW using the URL form of the persistent path; a load error is only
            // logged and the queue moves on.
            var wwwWav = new WWW(DramevioFileUtils.PersistentDataPathWWW + newSoundName);
            yield return wwwWav;
            if (string.IsNullOrEmpty(wwwWav.error)) {
                var clip = wwwWav.GetAudioClip();
                yield return WaitAudio(clip);
            }
            else {
                Debug.LogWarning(wwwWav.error);
            }
        }

        private IEnumerator WaitAudio(AudioClip clip) {
            // Holds the caller frame by frame until the source stops, which also happens when
            // StopPlayback or ReloadAudioQueue stops it.
            if (clip != null) {

                _audioSource.clip = clip;

                _audioSource.Play();
                while (_audioSource.isPlaying) {
                    yield return null;
                }
            }
            else {
                Debug.LogWarning("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
                yield break;
            }
        }
    }
}
