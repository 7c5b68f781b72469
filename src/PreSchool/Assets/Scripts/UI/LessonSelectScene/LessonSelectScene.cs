/*
 * Runs the lesson selection screen for one topic. On load it reads the topic from the navigation
 * context and uses the package settings to choose the day-split layout or the older one. It then
 * loads scene data and the chosen behaviour while a loading screen covers the work. The back
 * button waits one second with input blocked, then goes to the map with a Canceled result. When
 * the config's Debug flag is set, cheat buttons build perfect results for unpassed lessons, submit
 * them as receivers through the data provider, and go to the map with Complete.
 */
using DorneRen;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class LessonSelectScene : Scene
    {
        /// <summary>
        /// Navigation name of this scene; RestartScene navigates to the same string literal rather
        /// than using this constant.
        /// </summary>
        public const string SceneName = "lesson_select_scene";

        /// <summary>
        /// Day-split behaviour, enabled and loaded only when the topic's package has SplitByDays
        /// set.
        /// </summary>
        [SerializeField]
        private LessonSelectSceneBehaviourNew _sceneBehaviourNew;

        /// <summary>
        /// Older behaviour, enabled and loaded when SplitByDays is false.
        /// </summary>
        [SerializeField]
        private LessonSelectSceneBehaviourOld _sceneBehaviourOld;

        /// <summary>
        /// Load sets this and _sceneUINew to opposite states, so exactly one layout is active.
        /// </summary>
        [SerializeField]
        private GameObject _sceneUIOld;

        [SerializeField]
        private GameObject _sceneUINew;

        [SerializeField]
        private Button _backButton;

        /// <summary>
        /// Topic taken from the navigation context in DidLoad; used by analytics, every cheat and
        /// RestartScene.
        /// </summary>
        private string _topicID;

        /// <summary>
        /// Parameters passed in NavigationContext.Params; DidLoad and Load both expect Params to be
        /// this type.
        /// </summary>
        public class LessonSelectSceneContext
        {
            public enum PreviousScene
            {
                MAP,
                LESSON,
                REWARD_SCENE
            }

            /// <summary>
            /// The later members are aliases with the same values: FirstVictory and LEARN equal
            /// Complete, Victory equals Replayed, Lose and Idle equal Interruption, and CHALLENGE
            /// equals RewardLooked. For example, Lose == Interruption is true.
            /// </summary>
            public enum LevelResultState
            {
                Canceled,
                Complete,
                Replayed,
                Interruption,
                RewardLooked,
                Unlocked,
                FirstVictory = Complete,
                Victory = Replayed,
                Lose = Interruption,
                Idle = Interruption,
                LEARN = Complete,
                CHALLENGE = RewardLooked
            }

            public string TopicId;
            public string LessonId;
            public LevelResultState State;
            public PreviousScene NavigationPreviousScene;
        }

        /// <summary>
        /// Params is cast with as, so a context of another type gives null and reading TopicId
        /// throws. Loading happens in the Load coroutine, and the back button listener discards
        /// OnBackButton's return value.
        /// </summary>
        public override void DidLoad(NavigationContext navigationContext)
        {
            base.DidLoad(navigationContext);

            var sceneContext = navigationContext.Params as LessonSelectSceneContext;
            _topicID = sceneContext.TopicId;
            MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.LessonSelectorPlaylist);
            StartCoroutine(Load(navigationContext));

            _backButton.onClick.AddListener(() => { OnBackButton(); });
        }

        public IEnumerator Load(NavigationContext navigationContext)
        {
            App.Instance.WindowManager.CurrentLoadingScreen.Show(null);

            LessonSelectSceneContext sceneContext = navigationContext.Params as LessonSelectSceneContext;

            // The package found for the topic decides the layout: SplitByDays true shows the new
            // UI and behaviour, false shows the old ones.
            var packageID = App.Instance.MapModel.GetPackageByTopic(sceneContext.TopicId).Id;
            var splitByDays = AppConfig.Instance.GetPackageSettings(packageID).SplitByDays;
            _sceneUINew.SetActive(splitByDays);
            _sceneUIOld.SetActive(!splitByDays);
            Debug.Log("result " + sceneContext.State);
            // Scene data must finish loading before either behaviour's Load starts.
            yield return AppDataProvider.LoadScene(this, sceneContext);
            if (splitByDays)
            {
                _sceneBehaviourNew.enabled = true;
                yield return _sceneBehaviourNew.Load(navigationContext);
            }
            else
            {
                _sceneBehaviourOld.enabled = true;
                yield return _sceneBehaviourOld.Load(navigationContext);
            }

            // Cheats are registered only here, after loading, and are removed in OnDestroy under
            // the same Debug check.
            if (AppConfig.Instance.Debug)
                AddCheats();

            // Turns off the first AudioListener that GetComponentInChildren finds on App or its
            // children.
            App.Instance.GetComponentInChildren<AudioListener>().enabled = false;

            AnalyticsService.OpenLessonSelectorEvent(_topicID);
            // The loading screen stays up from the first step through analytics, so it covers both
            // data and behaviour loading.
            App.Instance.WindowManager.CurrentLoadingScreen.Hide();
        }

        /// <summary>
        /// Acts only when the base class accepts the back press: it sends the close event, starts
        /// the delayed map navigation and returns true. Otherwise it does nothing and returns
        /// false.
        /// </summary>
        public override bool OnBackButton()
        {
            if (base.OnBackButton())
            {
                AnalyticsService.CloseLessonSelectorEvent(_topicID);
                StartCoroutine(OpenMapDelayed());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input is blocked as soon as the coroutine starts, so no further taps are accepted during
        /// the one-second wait before map navigation.
        /// </summary>
        private IEnumerator OpenMapDelayed()
        {
            App.Instance.InputBlocker.IsBlocked = true;
            ShowOverload();
            yield return new WaitForSeconds(1f);
            NavigateToMap(BaseLesson.ResultState.Canceled);
        }

        /// <summary>
        /// Shared exit to the map, used by the back button with Canceled and by every completion
        /// cheat with Complete.
        /// </summary>
        private void NavigateToMap(BaseLesson.ResultState resultState)
        {
            var parameters = new MapScene.MapSceneContext
            {
                State = resultState
            };
            NavigationService.Navigate("map", parameters);
        }

        /// <summary>
        /// Uses the same Debug condition as the AddCheats call in Load, so the registrations are
        /// removed with the scene.
        /// </summary>
        private void OnDestroy()
        {
            if (AppConfig.Instance.Debug)
                RemoveCheats();
        }

        /// <summary>
        /// Debug cheat that navigates to this scene again with a context naming the topic's last
        /// passed lesson, state Complete and previous scene LESSON. FindLastIndex picks the highest
        /// passed index; passed flags [true, true, false] select index 1.
        /// </summary>
        private void RestartScene()
        {
            var model = App.Instance.MapModel.GetTopic(_topicID);
            var targetLesson = model.Lessons[model.Lessons.FindLastIndex(item => item.isPassed)];
            var prm = new LessonSelectSceneContext
            {
                TopicId = model.Id,
                LessonId = targetLesson.Id,
                State = LessonSelectSceneContext.LevelResultState.Complete,
                NavigationPreviousScene = LessonSelectSceneContext.PreviousScene.LESSON
            };
            NavigationService.Navigate("lesson_select_scene", prm);
        }


        private void AddCheats()
        {
            // The three completion buttons share the "Complete/" path prefix, which is the group
            // name RemoveCheats passes. The restart button has no hotkey.
            CheatsManager.RegisterButton("Complete/All lessons", CompliteAllLessonCheat, KeyCode.F1);
            CheatsManager.RegisterButton("Complete/All except one", CompliteAllLessonExceptOneCheat, KeyCode.F2);
            CheatsManager.RegisterButton("Complete/Seven undone lessons", CompliteSevenUndoneLessonsCheat, KeyCode.F3);
            CheatsManager.RegisterButton("Restart scene with star animation", RestartScene, KeyCode.None);
        }

        private void RemoveCheats()
        {
            CheatsManager.Unregister("Complete");
            CheatsManager.Unregister("Restart scene with star animation");
        }

        /// <summary>
        /// Builds perfect results for at most seven unpassed lessons, taken in list order, and
        /// submits them. Unlike the other cheats, it logs an error and returns if the topic is not
        /// found.
        /// </summary>
        private void CompliteSevenUndoneLessonsCheat()
        {
            var topic = App.Instance.MapModel.GetTopic(_topicID);
            if (topic == null)
            {
                Debug.LogError("Topic " + _topicID + " not found");
                return;
            }

            List<DramevioLessonResultReceiver.LessonResultReceiverData> data = new List<DramevioLessonResultReceiver.LessonResultReceiverData>();
            // Stops after seven results or at the end of the list. With ten lessons where 0 to 2
            // are passed, it collects lessons 3 to 9.
            for (int i = 0; data.Count < 7 && i < topic.Lessons.Count; i++)
            {
                var lesson = topic.Lessons[i];
                MonoBehaviour.print("Lesson int mode: " + lesson.IntMode);
                if (!lesson.isPassed)
                {
                    data.Add(PrapareFakeData(lesson, topic.AssetSets[lesson.AssetSetId].wordIds));
                }
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            List<IReceiver> receivers = new List<IReceiver>();

            var lessonResultReceiver = new DramevioLessonResultReceiver(topic.Id, data);
            receivers.Add(lessonResultReceiver);

            int progressCounter = 0;

            // progressCounter stays 0, so the wallet deposit equals the number of lessons given
            // results; the other two cheats compute it the same way.
            receivers.Add(new WalletDepositReceiver(data.Count + progressCounter));

            // Load runs with LoadByStep on the CoroutinesManager singleton, not on this component.
            // Its callback ignores the flag it receives and always hides the spinner and goes to
            // the map with Complete.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.LoadByStep, b =>
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                NavigateToMap(BaseLesson.ResultState.Complete);
            }));
        }

        /// <summary>
        /// Works like the seven-lesson cheat but covers every unpassed lesson except the last in
        /// the list. With no lessons the bound is -1, so nothing is collected, but the spinner and
        /// receivers still run.
        /// </summary>
        private void CompliteAllLessonExceptOneCheat()
        {
            var topic = App.Instance.MapModel.GetTopic(_topicID);

            List<DramevioLessonResultReceiver.LessonResultReceiverData> data = new List<DramevioLessonResultReceiver.LessonResultReceiverData>();
            for (int i = 0; i < topic.Lessons.Count - 1; i++)
            {
                var lesson = topic.Lessons[i];
                if (!lesson.isPassed)
                {
                    data.Add(PrapareFakeData(lesson, topic.AssetSets[lesson.AssetSetId].wordIds));
                }
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Show();

            List<IReceiver> receivers = new List<IReceiver>();

            var lessonResultReceiver = new DramevioLessonResultReceiver(topic.Id, data);
            receivers.Add(lessonResultReceiver);

            int progressCounter = 0;

            receivers.Add(new WalletDepositReceiver(data.Count + progressCounter));

            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.LoadByStep, b =>
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                NavigateToMap(BaseLesson.ResultState.Complete);
            }));
        }

        /// <summary>
        /// Completes every unpassed lesson in the topic, and returns before showing the spinner if
        /// all lessons are already passed.
        /// </summary>
        private void CompliteAllLessonCheat()
        {
            var data = new List<DramevioLessonResultReceiver.LessonResultReceiverData>();

            var topic = App.Instance.MapModel.GetTopic(_topicID);
            var isCompleted = true;

            foreach (var lesson in topic.Lessons)
            {
                MonoBehaviour.print("Lesson int mode: " + lesson.IntMode);
                if (!lesson.isPassed)
                {
                    isCompleted = false;
                    data.Add(PrapareFakeData(lesson, topic.AssetSets[lesson.AssetSetId].wordIds));
                }
            }

            if (isCompleted)
                return;
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            List<IReceiver> receivers = new List<IReceiver>();

            var lessonResultReceiver = new DramevioLessonResultReceiver(topic.Id, data);
            receivers.Add(lessonResultReceiver);

            // If a next topic exists and its package does not split by days, a progress blocker
            // receiver for that topic is submitted together with the results.
            var nextTopic = App.Instance.MapModel.GetNextTopicInPackage(topic.Id);
            if (nextTopic != null)
            {
                var package = App.Instance.MapModel.GetPackageByTopic(nextTopic.Id);
                if (!AppConfig.Instance.GetPackageSettings(package.Id).SplitByDays)
                    receivers.Add(new AddProgressBlockerReceiver(nextTopic.Id));
            }

            int progressCounter = 0;

            receivers.Add(new WalletDepositReceiver(data.Count + progressCounter));

            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.LoadByStep, b =>
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                NavigateToMap(BaseLesson.ResultState.Complete);
            }));
        }

        /// <summary>
        /// Builds a perfect-score result for one lesson from the word IDs of its asset set.
        /// </summary>
        private DramevioLessonResultReceiver.LessonResultReceiverData PrapareFakeData(TopicLesson lesson, List<string> words)
        {
            // The total is points per word times word count, halved with integer division for the
            // two repeat modes; 10 points and 5 words give 50, then 25.
            var totalScore = lesson.PointsPerWord * words.Count;

            if (lesson.IntMode == "pre_cm_object_repeat_A" || lesson.IntMode == "pre_cm_object_repeat_B")
            {
                totalScore /= 2;
            }
            var attempts = new List<AttemptData>();
            var wordssAll = App.Instance.MapModel.WordsList;

            // CutoffScores is a comma-separated list of integers. int.Parse throws FormatException
            // on any piece that is not an integer, including an empty piece.
            var tmp = lesson.CutoffScores.Split(',');
            var cutoffs = new int[tmp.Length];
            for (int i = 0; i < tmp.Length; i++)
            {
                cutoffs[i] = int.Parse(tmp[i]);
            }

            // The ASR result that a score of 100 maps to under these cutoffs and the user's
            // difficulty level; every attempt reuses it.
            var excellent = ASRResultUtils.GetASRResult(100f,
                                                            cutoffs, AppSettings.Instance.UserSettings.ASRDifficultyLevel);
            // excScore flips on each word, so repeat_A records even positions and repeat_B odd
            // ones. With five words, A records words 0, 2 and 4 and B records words 1 and 3; every
            // other mode records all words.
            bool excScore = false;
            foreach (var word in words)
            {
                if (lesson.IntMode == "pre_cm_object_repeat_A")
                {
                    if (excScore)
                    {
                        excScore = !excScore;
                        continue;
                    }
                }
                if (lesson.IntMode == "pre_cm_object_repeat_B")
                {
                    if (!excScore)
                    {
                        excScore = !excScore;
                        continue;
                    }
                }
                // Each attempt takes its ASR grammar from the map model's word list, looked up by
                // the same word ID.
                attempts.Add(new AttemptData(word,
                                            wordssAll[word].ASRGrammar,
                                            100,
                                            excellent,
                                            1, true, string.Empty));
                excScore = !excScore;
            }

            LessonResult result = new LessonResult(Timestamp.Now,
                                                   Timestamp.Now,
                                                   0f,
                                                   totalScore,
                                                   totalScore,
                                                   AppSettings.Instance.UserSettings.ASRDifficultyLevel,
                                                   attempts
                                                   );
            // Pairs the result with the lesson ID and the mode description, as
            // DramevioLessonResultReceiver expects.
            return new DramevioLessonResultReceiver.LessonResultReceiverData(result, lesson.Id, lesson.IntModeDescription);
        }
    }
}
