/*
 * Runs the staged data loading that a scene needs before it opens, and advances the current
 * loading screen's progress bar as each stage finishes. LoadScene waits for each stage in a fixed
 * order: spid info, app and server info, resource manifest, app data model, then a scene-specific
 * batch of sync receivers, and finally lesson, video or minigame assets. Each stage goes through
 * Load, which runs a DataLoadingController and gives that stage a fixed share of the bar, computed
 * as its weight divided by ProgressWeight for the scene. A MapModel is built from cached responses
 * before the scene batch, because the later lesson stages query it.
 */
using Dramevio;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// All members are static, and the controller field holds only the most recent run of a Load
/// overload.
/// </summary>
public static class AppDataProvider
{
    private const int SPID_LOAD_WEIGHT = 1;
    private const int CONTENT_MAP_LOAD_WEIGHT = 1;
    private const int MANIFEST_LOAD_WEIGHT = 1;
    private const int APPMODEL_LOAD_WEIGHT = 1;
    private const int CHECK_SIGN_IN_LOAD_WEIGHT = 1;
    private const int TOPIC_LOAD_WEIGHT = 1;
    private const int WORDS_LOAD_WEIGHT = 1;
    private const int RESOURCES_LOAD_WEIGHT = 10;
    private const int SOUNDS_LOAD_WEIGHT = 10;

    /// <summary>
    /// Replaced on every Load call and never cleared afterwards.
    /// </summary>
    private static DataLoadingController _currentDataLoadingController;

    /// <summary>
    /// Sums the weights of the stages that LoadScene runs for this scene type, so that the shares
    /// add up to about a whole bar.
    /// </summary>
    private static float ProgressWeight(Scene scene)
    {
        // The base of 4 covers the four weight-1 stages: app and server info, manifest, app model
        // and the scene receiver batch. Example: a LessonScene totals 4+10+10+1+1 = 26, so a
        // weight-1 stage moves the bar by 1/26 and resources move it by 10/26. A MiniGameScene
        // totals 14.
        int weight = 4;

        if (scene is Dramevio.PreSchool.LessonScene)
            weight += RESOURCES_LOAD_WEIGHT + SOUNDS_LOAD_WEIGHT + CHECK_SIGN_IN_LOAD_WEIGHT + WORDS_LOAD_WEIGHT;

        if (scene is MiniGameScene)
            weight += RESOURCES_LOAD_WEIGHT;

        return weight;
    }

    /// <summary>
    /// Each yield waits for the previous stage to finish, so the stages run strictly one after
    /// another. Only the CheckSignInStatus check can end the sequence early, while other failures
    /// reach their callbacks and loading continues.
    /// </summary>
    public static IEnumerator LoadScene(Scene scene, object param = null)
    {
        float totalProgress = ProgressWeight(scene);

        var spidInfoReceiver = new SpidInfoReceiver();

        // The spid stage and its analytics start and result events happen only when the receiver
        // is not marked as skipped.
        if (!spidInfoReceiver.IsReceivingSkipped)
        {
            AnalyticsService.SPIDInfoRequest(new AnalyticsService.RequestResultTemplate());
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { new SpidInfoReceiver() }, SPID_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (success) =>
            {
                AnalyticsService.SPIDInfoRequest(new AnalyticsService.RequestResultTemplate(success));
            }));
        }

        yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { new AppVersionReceiver(), new ServerInfoReceiver() }, CONTENT_MAP_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (success) => { }));

        yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { new ResourceManifestReceiver() }, MANIFEST_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (success) => { }));

        yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { new Dramevio.PreSchool.Network.AppDataModelReceiver() }, APPMODEL_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (success) => { }));

        List<IReceiver> syncReceivers = new List<IReceiver>();

        // Built only once per App instance. Later scene loads reuse the existing model.
        if (UnitySingleton<App>.Instance.MapModel == null)
        {
            CreateMapModel();
        }
        // Map, feeding minigame and fan selection scenes share the same progress, packages, wallet
        // and version receivers.
        if (scene is Dramevio.PreSchool.Map.MapScene || scene is FeeadingMiniGameScene || scene is FanSelectionScene)
        {
            syncReceivers.Add(new LearningProgressReceiver());
            syncReceivers.Add(new OwnedPackagesReceiver());
            syncReceivers.Add(new WalletBalanceReceiver());
            syncReceivers.Add(new TPVersionReceiver());
        }

        if (scene is MainMenuScene && AppSettings.Instance.AuthSettings.IsUserReady)
        {
            syncReceivers.Add(new UserDataReceiver());
        }

        if (scene is LessonSelectScene)
        {
            // For a LessonSelectScene, param must be a LessonSelectSceneContext. Any other value
            // makes param2 null, and reading TopicId then throws.
            var param2 = param as LessonSelectScene.LessonSelectSceneContext;
            syncReceivers.Add(new TopicReceiver(new List<string>() { param2.TopicId }));
            syncReceivers.Add(new LearningProgressReceiver());
            syncReceivers.Add(new LessonOutroExistResultsReceiver(param2.TopicId));
        }

        // The localization receiver decides for itself whether it can be skipped. It is queued,
        // and counted in analytics, only when it cannot.
        var localizationReceiver = new LocalizationReceiver(LocalizationManager.Instance.CurrentLanguage, false, AppSettings.Instance.PrecachedDictionaries.Select(d => d.DictionaryId).ToArray());
        if (!localizationReceiver.IsReceivingSkipped)
        {
            AnalyticsService.PushSyncRequestAnalyticsData("Get Localization");
            syncReceivers.Add(localizationReceiver);
        }

        if (scene is Dramevio.PreSchool.Map.MapScene)
        {
            syncReceivers.Add(new ProgressBlockerStatusReceiver());
            syncReceivers.Add(new ProgressBlockerDurationReceiver());
        }

        // The whole scene batch counts as one weight unit, however many receivers it holds.
        yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(syncReceivers, 1.0f / totalProgress, DataLoadingType.InitialLoad, (success) => { }));

        if (scene is Dramevio.PreSchool.LessonScene)
        {
            Dramevio.PreSchool.LessonScene level = scene as Dramevio.PreSchool.LessonScene;

            var checkSigninReceiver = new CheckSigninReceiver();
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { checkSigninReceiver }, 1.0f / totalProgress, DataLoadingType.InitialLoad, (success) =>
                        {
                            level.CheckSignInStatus = checkSigninReceiver.CheckSignInStatus;
                        }));
            // A status of 2 ends the coroutine here, so words, resources, sounds and video for the
            // lesson are not loaded.
            if (level.CheckSignInStatus == 2)
            {
                yield break;
            }

            List<string> wordsList = App.Instance.MapModel.GetWordsForLesson(level.LessonID);
            var wordsReceivers = new List<IReceiver>() { new WordsReceiver(wordsList) };

            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(wordsReceivers, 1.0f / totalProgress, DataLoadingType.InitialLoad, (isSucess) =>
            {

            }));

            // When the scene does not need resources, the bar is still advanced by their full
            // share, so later stages begin from the same point.
            if (level.IsNeedLoading)
            {
                var resourcesList = ResourcesManifestManager.GetResourcesForLesson(level.AssetSet, level.IntMode);
                List<IReceiver> recievers = ResourceReceiver.CreateResourceRecievers(resourcesList);
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(recievers, RESOURCES_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (sucess) =>
                    {
                        AnalyticsService.GetResourcesForLesson(new AnalyticsService.RequestResultTemplate(sucess));
                    }));
            }
            else
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress += RESOURCES_LOAD_WEIGHT / totalProgress;
            }

            bool needLoadWordsData = true;
            var lesson = App.Instance.MapModel.GetLesson(level.LessonID);
            // These four modes skip the per-lesson sound receivers. An unknown lesson, where
            // GetLesson returns null, still loads sounds.
            if (lesson != null && (lesson.IntMode == "dance_int_mode" || lesson.IntMode == "cartoon_int_mode" || lesson.IntMode == "song_int_mode" || lesson.IntMode == "ar_dance_int_mode"))
            {
                needLoadWordsData = false;
            }
            if (needLoadWordsData)
            {
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(SoundResourceReceiver.CreateSoundsReceivers(level.TopicId, level.LessonID), SOUNDS_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (sucess) =>
                {
                    AnalyticsService.GetSoundsForLessonId(new AnalyticsService.RequestResultTemplate(sucess));
                }));
            }

            // Cartoon and song lessons also load their videos, using the sound weight for
            // progress.
            if (lesson != null && (lesson.IntMode == "cartoon_int_mode" || lesson.IntMode == "song_int_mode"))
            {
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(VideoResourceReceiver.CreateVideoReceivers(level.TopicId, level.LessonID), SOUNDS_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (sucess) =>
                {
                    AnalyticsService.GetVideoForLessonId(new AnalyticsService.RequestResultTemplate(sucess));
                }));
            }
        }

        if (scene is VideoPlaybackScene)
        {
            // For a VideoPlaybackScene, param must be a VideoPlaybackSceneContext. The video stage
            // runs only when the reward has a non-empty URL.
            var videoSceneContext = param as VideoPlaybackScene.VideoPlaybackSceneContext;
            if (!string.IsNullOrEmpty(videoSceneContext.VideoReward.VideoURL))
            {
                var videoReceiver = new VideoResourceReceiver(videoSceneContext.VideoReward.VideoURL);

                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(new List<IReceiver>() { videoReceiver }, SOUNDS_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (sucess) =>
                {
                    AnalyticsService.GetVideoForLessonId(new AnalyticsService.RequestResultTemplate(sucess));
                }));
            }
        }
        if (scene is MiniGameScene)
        {
            MiniGameScene level = scene as MiniGameScene;
            if (level.IsNeedLoading)
            {
                // AnimalDanceScene takes the dancing resource set, and every other MiniGameScene
                // takes the feeding set.
                var minigameType = scene is AnimalDanceScene ? "dancing_minigame" : "feeding_minigame";
                var resourcesList = ResourcesManifestManager.GetResourcesForMinigame(minigameType, level.AvailableObjects);
                List<IReceiver> recievers = ResourceReceiver.CreateResourceRecievers(resourcesList);
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(Load(recievers, RESOURCES_LOAD_WEIGHT / totalProgress, DataLoadingType.InitialLoad, (sucess) =>
                {
                    AnalyticsService.GetResourcesForMinigame(new AnalyticsService.RequestResultTemplate(sucess));
                }));
            }
            else
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress += RESOURCES_LOAD_WEIGHT / totalProgress;
            }
        }
    }

    /// <summary>
    /// Runs one stage and moves the loading bar forward by progressValue in total.
    /// </summary>
    public static IEnumerator Load(List<IReceiver> receivers, float progressValue, DataLoadingType loadingType, Action<bool> callback = null)
    {
        bool isSuccess = true;

        // The controller runs only if at least one receiver still needs to fetch. An empty list or
        // an all-skipped list just jumps the bar forward and reports success.
        bool isNeedDownload = receivers.Exists(x => !x.IsReceivingSkipped);

        if (isNeedDownload == true)
        {
            float startProgress = UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress;
            // Controller progress is scaled into this stage's slice. Example: starting at 0.15
            // with progressValue 10/26, a reported 0.5 puts the bar at about 0.342.
            _currentDataLoadingController = new DataLoadingController(receivers, ErrorHandlerAdapter.Instance, (progress) =>
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress = startProgress + progress * progressValue;
            }, (success) =>
            {
                isSuccess = success;
            }
            , loadingType);

            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(_currentDataLoadingController.InitiateLoad());

            // Snaps the bar to the end of the slice, so the next stage starts from the same place
            // whatever the last progress report was.
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress = startProgress + progressValue;
        }
        else
        {
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Progress += progressValue;
        }

        // isSuccess stays true unless the controller's completion callback set it, and the
        // callback is invoked after the stage in either branch.
        if (callback != null)
        {
            callback(isSuccess);
        }
    }

    /// <summary>
    /// Unlike the overload above, this one never touches the loading bar and always runs the
    /// controller, even when every receiver is skipped.
    /// </summary>
    public static IEnumerator Load(List<IReceiver> receivers, DataLoadingType loadingType, Action<bool> callback = null)
    {
        bool isSuccess = true;

        _currentDataLoadingController = new DataLoadingController(receivers, ErrorHandlerAdapter.Instance, (progress) =>
        {

        }, (success) =>
        {
            isSuccess = success;
        }
        , loadingType);

        yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(_currentDataLoadingController.InitiateLoad());

        if (callback != null)
        {
            callback(isSuccess);
        }
    }

    /// <summary>
    /// Replaces App.Instance.MapModel with a new model parsed from the cached categories, packages,
    /// topics and words responses.
    /// </summary>
    public static void CreateMapModel()
    {
        var categories = ResponseCaching.LoadFromCache<CategoriesResponse>();
        var packages = ResponseCaching.LoadFromCache<PackagesResponse>();
        var topics = ResponseCaching.LoadFromCache<TopicsResponse>();
        var words = ResponseCaching.LoadFromCache<WordsResponse>();
        App.Instance.MapModel = new Dramevio.PreSchool.Model.MapModel();
        App.Instance.MapModel.ParseMapModelResponses(categories, packages, topics, words);
    }
}
