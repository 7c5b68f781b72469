/*
 * Runs one lesson inside a scene and turns its result into server requests, rewards and navigation
 * back to lesson selection. Initialize stores the lesson's objects, params and topic, then starts
 * the lesson with OnLessonComplete as its callback. ForceComplete reaches the same path with the
 * lesson's prepared result. Cor_OnLessonComplete sends the result, adds wallet and
 * progress-blocker requests on a first win, and loads teachable images for the win screen before
 * calling FinishScenario. CancelCurrentLesson skips all of that and leaves with a Lose state, and
 * a static Instance is set in Awake and cleared in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Preschool.Command;
using Dramevio;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.BestResults;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.Network;
using UnityEngine;

namespace Preschool.Command {
    public class NewScenario : Finite {
        /// <summary>
        /// Base stars deposited on a first win, added to any stars from the lesson's
        /// StarsPackReward.
        /// </summary>
        private const int StarsPerCompleteLesson = 1;
        /// <summary>
        /// Lesson component driven by this scenario; DoStage activates it, and Cor_OnLessonComplete
        /// sets it to null once a result arrives.
        /// </summary>
        [SerializeField] BaseLesson _activeLesson;

        InteractiveObject[] _interactiveObjects;
        LessonParams _lessonScoringParams;
        private string _lessonID;
        private string _topicID;
        private bool _topicIsPassed;

        static NewScenario _instance;

        public static NewScenario Instance {
            get { return _instance; }
        }

        public bool WinOnCancel {
            get { return _activeLesson.WinOnCancel; }
        }

        public string LessonIntMode {
            get { return _activeLesson.IntMode; }
        }

        void Awake() {
            _instance = this;
        }

        /// <summary>
        /// Activates the lesson and starts it, telling it whether it was already passed in this
        /// topic; that flag is false when the map has no such topic.
        /// </summary>
        void DoStage() {
            _activeLesson.gameObject.SetActive(true);

            var mapTopicModel = App.Instance.MapModel.GetTopic(_topicID);
            _topicIsPassed = mapTopicModel != null && mapTopicModel.FindTopicLessonById(_lessonID).isPassed;

            AnalyticsService.LessonStartEvent(_lessonID, _lessonScoringParams.intMode);
            _activeLesson.Execute(_interactiveObjects, _lessonScoringParams, OnLessonComplete, _topicIsPassed);
        }

        /// <summary>
        /// Stops the running lesson early and feeds its prepared result into the same completion
        /// path as a normal finish.
        /// </summary>
        public void ForceComplete() {
            _activeLesson.Finish();
            var result = _activeLesson.GetPreparedResult();

            OnLessonComplete(result);
        }

        void OnLessonComplete(LessonResult result) {
            StartCoroutine(Cor_OnLessonComplete(result));
        }

        /// <summary>
        /// isFirstVictory is true only when the topic exists, the lesson was not passed before and
        /// this result passes; a passed replay of an already passed lesson gives false.
        /// </summary>
        System.Collections.IEnumerator Cor_OnLessonComplete(LessonResult result) {
            var topic = App.Instance.MapModel.GetTopic(_topicID);

            bool isFirstVictory = false;
            if (topic != null && !topic.FindTopicLessonById(_lessonID).isPassed) {
                isFirstVictory = result.Passed;
            }

            if (result.Passed) {
                AnalyticsService.LessonCompleteEvent(_lessonID, result.Score);
            }
            else {
                AnalyticsService.LessonFailEvent(_lessonID, result.Score);
            }
            _activeLesson = null;

            App.Instance.WindowManager.CurrentLoadingSpin.Show();

            // The lesson result request is always sent, and the other requests are appended to the
            // same batch and loaded together below.
            List<IReceiver> recivers = new List<IReceiver>();
            DramevioLessonResultReceiver.LessonResultReceiverData res1 = new DramevioLessonResultReceiver.LessonResultReceiverData(result, _lessonID, _lessonScoringParams.IntModeDescription);
            DramevioLessonResultReceiver lrreceiver = new DramevioLessonResultReceiver(_topicID, new DramevioLessonResultReceiver.LessonResultReceiverData[] { res1 });

            recivers.Add(lrreceiver);

            bool isDone = result.Passed;

            if (isDone) {
                Debug.Log("Scenario done");
            }
            
            // isFirstVictory can only be true when the topic was found, so topic is not null
            // inside this block.
            if (isDone && isFirstVictory) {
                var lesson = App.Instance.MapModel.GetLesson(_lessonID);
                // Lessons in these four interaction modes get no wallet deposit. Other lessons get
                // StarsPerCompleteLesson plus the pack stars, so a StarsPackReward of 3 gives a
                // deposit of 4.
                if (lesson.IntMode != "dance_int_mode" && lesson.IntMode != "cartoon_int_mode" && lesson.IntMode != "song_int_mode" && lesson.IntMode != "ar_dance_int_mode") {
                    int starsEarned = 0;

                    var reward = UnlockableRewards.Instance.GetRewardsForLesson(_lessonID, false);
                    if (reward is StarsPackReward) {
                        starsEarned += (reward as StarsPackReward).StarsCount;
                    }

                    recivers.Add(new WalletDepositReceiver(StarsPerCompleteLesson + starsEarned));
                }

                // The topic counts as complete when every other lesson is already passed, because
                // the current lesson has just been won.
                bool topicComplete = true;
                foreach (var lesson1 in topic.Lessons) {
                    if (lesson1.Id != _lessonID && !lesson1.isPassed) {
                        topicComplete = false;
                        break;
                    }
                }

                if (topicComplete) {
                    var nextTopic = App.Instance.MapModel.GetNextTopicInPackage(_topicID);

                    if (nextTopic != null) {
                        var packageModel = App.Instance.MapModel.GetPackageByTopic(nextTopic.Id);

                        // A progress blocker for the next topic is requested only for packages not
                        // split by days.
                        if (!AppConfig.Instance.GetPackageSettings(packageModel.Id).SplitByDays) {
                            recivers.Add(new AddProgressBlockerReceiver(nextTopic.Id));
                        }
                    }
                }
            }

            // Waits for the whole batch to load before the lesson result response is read.
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(recivers, DataLoadingType.ONLINE_FIRST));

            // LessonTime is in seconds and the session time is in milliseconds, so 12.5 s adds
            // 12500.
            SessionBlocker.Instance.AddCurrentSessionTime((long)(result.LessonTime * 1000));

            UserOutroJson responce = null;
            if(lrreceiver.Responce().LessonResult != null)
                responce = lrreceiver.Responce().LessonResult.userOutroJson;

            // When the response has teachables, each image with a non-empty host-stripped path is
            // loaded from the media host before the win screen opens, and the screen's callback
            // finishes the scenario. Without teachables the spinner is hidden and the scenario
            // ends at once.
            if (responce != null && responce.resultTeachables != null) {
                List<IReceiver> pics = new List<IReceiver>();

                List<UserOutroJson.UserTeachableEntry> teachables = responce.resultTeachables;
                foreach (UserOutroJson.UserTeachableEntry at in teachables) {
                    string textureURL;
                    textureURL = DramevioFileUtils.GetUrlWithoutHost(at.image);
                    if (!string.IsNullOrEmpty(textureURL)) {
                        pics.Add(new TexturesReceiver(textureURL, App.Instance.ServerInfo.mediaHost, textureURL));
                    }
                }

                yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(pics, DataLoadingType.ONLINE_FIRST, (b) => {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                    if (AppConfig.Instance.Debug) {
                        CheatsUi.Instance.Hide();
                    }
                    
                    WinScreen winScreen = App.Instance.WindowManager.
                        ShowWindow(App.Instance.WindowManager.WinScreen, true) as WinScreen;
                    winScreen.Init(_lessonID, responce, () => { FinishScenario(true, isFirstVictory); });
                }));
            } else {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                // Both branches pass true as complite, so the state here is Victory or
                // FirstVictory; Lose comes only from CancelCurrentLesson.
                FinishScenario(true, isFirstVictory);
            }
        }

        /// <summary>
        /// Starts a lesson; the lesson ID is taken from the params rather than from a separate
        /// argument.
        /// </summary>
        public void Initialize(InteractiveObject[] iObjects, LessonParams lessonScoringParams, string topicID) {
            _interactiveObjects = iObjects;
            _lessonScoringParams = lessonScoringParams;
            _topicID = topicID;
            _lessonID = lessonScoringParams.ID;

            DoStage();
        }

        public virtual void RestartCurrentLesson() {
            AnalyticsService.LessonRestartEvent(_lessonID);
            _activeLesson.Restart();
        }

        /// <summary>
        /// Logs the quit, cancels and finishes the lesson, then returns to lesson selection with
        /// the Lose state and no reward unlock.
        /// </summary>
        public virtual void CancelCurrentLesson() {
            AnalyticsService.LessonQuitEvent(_lessonID);
            _activeLesson.Cancel();
            _activeLesson.Finish();
            FinishScenario(false, false);
        }

        /// <summary>
        /// Unlocks the lesson reward only on a first completed win, then navigates to the lesson
        /// select scene with a context holding topic, lesson and a result state of FirstVictory,
        /// Victory or Lose.
        /// </summary>
        public void FinishScenario(bool complite, bool firstTime = false) {
            if (complite && firstTime) {
                UnlockableRewards.Instance.UnlockRewardForLesson(_lessonID);
            }

            LessonSelectScene.LessonSelectSceneContext context = new LessonSelectScene.LessonSelectSceneContext {
                TopicId = _topicID,
                LessonId = _lessonID,
                State = complite ? firstTime ? LessonSelectScene.LessonSelectSceneContext.LevelResultState.FirstVictory : LessonSelectScene.LessonSelectSceneContext.LevelResultState.Victory : LessonSelectScene.LessonSelectSceneContext.LevelResultState.Lose,
                NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.LESSON
            };

            LocalUIObjects.Instance.LeftButtonPanel.IsShowed = false;
            NavigationService.Navigate("lesson_select_scene", context);
        }

        void OnDestroy() {
            _instance = null;
        }
    }
}
