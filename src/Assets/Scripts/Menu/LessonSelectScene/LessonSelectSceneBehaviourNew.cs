/*
 * Drives the lesson selection screen for one topic, with its lessons split across day pages. Load
 * reads the navigation context and loads the reward thumbnails. It then assigns each lesson icon a
 * state, places the dark overlay and the camera, picks the starting page, and may start the unlock
 * or topic-complete animation. The day buttons run a cloud transition and then ShowPage, which
 * shows only that page's icons. Tapping an icon opens the lesson, but replaying a passed fun
 * lesson first spends a star through the server. Load sets _activeLessonIndex, _lessonsPerPage,
 * _iconsStartPosX and _newUnlockedLessonId, which ShowPage and UpdateDarkPosition read later, and
 * EnableInput gates all touch and UI input during animations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using Dramevio;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using static Dramevio.Core.Scene;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LessonSelectSceneBehaviourNew : MonoBehaviour
{
    /// <summary>
    /// Number of day pages, matching the day buttons; lessons per page is the lesson count divided
    /// by this, for example 20 lessons give 4 per page.
    /// </summary>
    public const int PAGES_NUM = 5;
    /// <summary>
    /// Duration passed to the dark overlay's MoveTo when it slides one icon to the right to reveal
    /// a newly unlocked lesson.
    /// </summary>
    private const float TIME_TO_UNLOCK = 1.0f;

    [SerializeField] private LessonSelectCameraController _cameraController;
    [SerializeField] private LessonControllersContainer _lessonsList;
    [SerializeField] private LessonSelectTimelineController _darkBackground;
    [SerializeField] private Camera _uiCamera;
    [SerializeField] private Camera _sceneCamera;
    [SerializeField] private GameObject _farCloudsParent;
    [SerializeField] private AudioListener _sceneAudionListener;
    [SerializeField] private EasyTouch _easyTouch;
    [SerializeField] private Text _starsCountText;
    [SerializeField] private RectTransform _starParent;
    [SerializeField] private Animator _starAnimator;
    [SerializeField] private Animator _starCounterAnimator;
    [SerializeField] private RectTransform _progressBarStarTransform;
    [SerializeField] private BezierCurveMove _starCounterStarmoveCurve;
    [SerializeField] private GameObject _sunMoonObject;
    [SerializeField] private DaySelectButton[] _daySelectButtons;
    [SerializeField] private AnimationEventHelper _cloudsAnimationEventHelper;
    [SerializeField] private LessonSelectorTimer _lessonTimer;

    /// <summary>
    /// Far cloud sprites whose alpha Load randomises once per load.
    /// </summary>
    private SpriteRenderer[] _cloudSprites;
    /// <summary>
    /// Set while an unlock or topic-complete animation runs, so the end-of-frame input enable in
    /// WaitAndEnableInput does not unlock input mid-animation.
    /// </summary>
    private bool _lessonCompleteAnimationActive = false;
    private int _lessonsPerPage = 0;
    private float _iconsStartPosX = 0.0f;
    /// <summary>
    /// Id of the lesson after the one just completed, or null; it must be set before
    /// UpdateLessonsList so the next lesson gets the NewUnlocked state.
    /// </summary>
    private string _newUnlockedLessonId;
    private MapTopicModel _topicModel;
    private EventSystem _eventSystem;
    /// <summary>
    /// Index of the active or newly unlocked lesson across the whole topic, not within a page;
    /// pages map it to a slot with % _lessonsPerPage.
    /// </summary>
    private int _activeLessonIndex = 0;
    private int _currentPageNum;
    private int _maxPageAvailable;
    /// <summary>
    /// True when the player has passed the last lesson the package currently allows but the topic
    /// still has more lessons; the overlay then shows a moon after the last icon.
    /// </summary>
    private bool _learningProgressBlockerActive = false;

    /// <summary>
    /// Interaction modes that get no star: Load does not lower the shown counter for them, and
    /// BeginStarGainAnimation returns at once for them.
    /// </summary>
    private readonly string[] _noStarLessons = { "cartoon_int_mode", "dance_int_mode", "song_int_mode", "ar_dance_int_mode"};

    void OnEnable()
    {
        // Captured here because EnableInput toggles this EventSystem, so EnableInput needs
        // OnEnable to have run first.
        _eventSystem = EventSystem.current;

        _lessonsList.MultiplePagesLessonSelector = true;
        _lessonsList.ShowLessonsNumbers = true;

        // When the selector timer ends, the scene is reloaded as if entered from the map.
        _lessonTimer.OnTimerEnd += ReloadLessonSelectScene;

        // Waits one frame before enabling input, unless a lesson-complete animation has started by
        // then.
        StartCoroutine(WaitAndEnableInput());
    }

    public IEnumerator Load(NavigationContext navigationContext)
    {
        _newUnlockedLessonId = null;

        // The params must be a LessonSelectSceneContext; any other type only logs an error, and
        // the rest of Load still runs with _topicModel unset.
        var sceneContext = navigationContext.Params as LessonSelectScene.LessonSelectSceneContext;
        if (sceneContext != null)
        {
            _topicModel = UnitySingleton<App>.Instance.MapModel.GetTopic(sceneContext.TopicId);
            // Integer division with a floor of 1: 20 lessons give 4 per page, and 3 lessons give
            // 1.
            _lessonsPerPage = Mathf.Max(1, _topicModel.Lessons.Count / PAGES_NUM);

            yield return LoadPics();

            _starsCountText.text = Wallet.Instance.Stars.ToString();

            if (sceneContext.NavigationPreviousScene == LessonSelectScene.LessonSelectSceneContext
                .PreviousScene.LESSON)
            {
                if (sceneContext.State == LessonSelectScene.LessonSelectSceneContext
                    .LevelResultState.Complete)
                {
                    // Returning after completing a lesson marks the following lesson, if any, as
                    // newly unlocked. The last lesson of the topic leaves _newUnlockedLessonId
                    // null.
                    var lesson = _topicModel.Lessons.Find(item => item.Id == sceneContext.LessonId);
                    int index = _topicModel.Lessons.IndexOf(lesson);
                    if (index + 1 < _topicModel.Lessons.Count)
                    {
                        _newUnlockedLessonId = _topicModel.Lessons[index + 1].Id;
                    }

                    // A completed lesson clears the remembered lesson. A replayed or interrupted
                    // one is stored, so the camera centres on it below.
                    AppSettings.Instance.UserSettings.LastOpenedLesson = string.Empty;
                }
                else
                {
                    if (sceneContext.State == LessonSelectScene.LessonSelectSceneContext
                            .LevelResultState.Replayed || 
                        sceneContext.State == LessonSelectScene.LessonSelectSceneContext
                            .LevelResultState.Interruption)
                    {
                        AppSettings.Instance.UserSettings.LastOpenedLesson = sceneContext.LessonId;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Navigation context no lesson select scene context");
        }

        // Icons are 7.5 world units apart, and the first icon centre is half a spacing in from the
        // left screen edge. For example, orthographicSize 5 and aspect 2 give a half width of 10,
        // so the start is 3.75 - 10 = -6.25.
        var camHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;
        float iconsOffset = 7.5f;
        _iconsStartPosX = iconsOffset / 2.0f - camHalfWidth;

        // Needs _iconsStartPosX and _newUnlockedLessonId already set, and returns the active icon
        // index used for the overlay, the page and the unlock.
        UpdateLessonsList(_topicModel, out _activeLessonIndex);
        var package = UnitySingleton<App>.Instance.MapModel.GetPackageByTopic(_topicModel.Id);
        var numOfLessonCanBeUnlocked =
            UnitySingleton<App>.Instance.MapModel.GetNumOfLessonsThatCanBeUnlocked(package, _topicModel);
        
        // Example: with 8 unlockable lessons out of 20, the active index is 7 once lesson 7 is
        // passed. Then 8 >= 8, 8 < 20 and the lesson is passed, so the blocker is active.
        _learningProgressBlockerActive = _activeLessonIndex + 1 >= numOfLessonCanBeUnlocked
                                         && _activeLessonIndex + 1 < _topicModel.Lessons.Count
                                         && _topicModel.Lessons[_activeLessonIndex].isPassed;
        
        if (_newUnlockedLessonId != null)
        {
            _darkBackground.ShowIdleSun();

            if (!_learningProgressBlockerActive)
            {
                // With a fresh unlock and no blocker, the overlay starts one icon to the left, so
                // that UnlockNextLesson can slide it right onto the new lesson.
                UpdateDarkPosition((_activeLessonIndex - 1) % _lessonsPerPage);
            }
            else
            {
                UpdateDarkPosition(_activeLessonIndex % _lessonsPerPage);
            }
        }
        else
        {
            UpdateDarkPosition(_activeLessonIndex % _lessonsPerPage);
            if (_learningProgressBlockerActive)
            {
                _darkBackground.ShowIdleMoon();
            }
        }

        // Right camera limit: the number of icons per page times 7.5, minus a screen half width
        // and half a spacing, never below the start. For 20 lessons and start -6.25 with a half
        // width of 10: -6.25 + 30 - 10 - 3.75 = 10.
        var cameraMaxPos = Mathf.Max(_iconsStartPosX, _iconsStartPosX + _topicModel.Lessons.Count / PAGES_NUM * iconsOffset - camHalfWidth - iconsOffset / 2.0f);
        if (_learningProgressBlockerActive)
        {
            // With the blocker active, the limit gains half a spacing so the moon after the last
            // icon can come into view.
            cameraMaxPos += iconsOffset / 2.0f;
        }
        
        _cameraController.Init(cameraMaxPos, _lessonsList.transform.position.z);
        var iconIndexToCenterOn = _activeLessonIndex;
        // A remembered replayed or interrupted lesson in this topic overrides the active lesson as
        // the camera centre.
        if (_topicModel.Lessons.Exists(item =>
            item.Id == AppSettings.Instance.UserSettings.LastOpenedLesson)) 
        {
            iconIndexToCenterOn = _lessonsList.GetIconIndexByLessonID(AppSettings.Instance.UserSettings.LastOpenedLesson);
        }
        _cameraController.SetCameraPos(_iconsStartPosX + 7.5f * iconIndexToCenterOn);

        _cloudSprites = _farCloudsParent.GetComponentsInChildren<SpriteRenderer>();
        foreach (var cloudSprite in _cloudSprites)
        {
            var color = cloudSprite.color;
            // Each far cloud gets a random opacity between 0.11 and 0.47.
            color.a = Random.Range(0.11f, 0.47f);
            cloudSprite.color = color;
        }

        bool lessonPassed = sceneContext != null && sceneContext.NavigationPreviousScene ==
                            LessonSelectScene.LessonSelectSceneContext.PreviousScene.LESSON
                            && sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState
                                .Complete;
        // For a completed lesson that awards a star, the counter first shows one star less.
        // BeginStarGainAnimation later writes the real wallet value, so the flying star appears to
        // add it.
        bool withdrawStar = lessonPassed && !_noStarLessons.Contains(
            _topicModel.Lessons.Find(l => l.Id == sceneContext.LessonId).IntMode);
        
        if (withdrawStar)
        {
            int starsCount = Wallet.Instance.Stars - 1; 
            _starsCountText.text = starsCount.ToString();
        }

        _sceneAudionListener.enabled = true;

        // Page of the active lesson, 1-based. Active index 5 with 4 per page gives ceil(6/4) = 2.
        var pageNum = Mathf.CeilToInt((_activeLessonIndex + 1) / (float) _lessonsPerPage);
        // A fresh unlock on the first slot of a page stays on the previous page: index 4 with 4
        // per page gives page 1. UnlockNextLesson then moves to the next page through its day
        // button.
        if (_newUnlockedLessonId != null && (_activeLessonIndex % _lessonsPerPage == 0))
        {
            pageNum--;
        }

        _maxPageAvailable = pageNum;
        ShowPage(pageNum, false);

        // Whole pages covered by the unlockable lessons: 10 unlockable lessons with 4 per page
        // give 2, so only buttons 0 and 1 past the current page get true as their second Init
        // argument.
        int daysAvailable = numOfLessonCanBeUnlocked / _lessonsPerPage;
        for (int i = 0; i < _daySelectButtons.Length; i++)
        {
            // Buttons before the current page get (false, true), the current page's button gets
            // (true, true), and later buttons get true only within daysAvailable.
            if (i < pageNum - 1)
            {
                _daySelectButtons[i].Init(false, true);
            }
            else if (pageNum - 1 == i)
            {
                _daySelectButtons[i].Init(true, true);
            }
            else
            {
                _daySelectButtons[i].Init(false, i < daysAvailable);
            }

            // Copied into a per-iteration local so each listener keeps its own page number instead
            // of sharing the loop variable.
            int showPageNum = i + 1;
            _daySelectButtons[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ShowCloudsBeforePageChange(showPageNum));
        }

        UpdateButtonsLayout();

        // Plays the unlock sequence for a fresh unlock after a completion. Otherwise, returning
        // complete from the last lesson of a completed topic plays the topic-complete sequence,
        // which leaves for the map.
        if (_newUnlockedLessonId != null)
        {
            if (_activeLessonIndex > -1 && sceneContext.State == LessonSelectScene.LessonSelectSceneContext
                    .LevelResultState.Complete)
            {
                StartCoroutine(UnlockNextLesson(_activeLessonIndex));
            }
        }
        else if (_topicModel.IsCompleted &&
                 sceneContext.LessonId != null
                 && sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete)
        {
            StartCoroutine(TopicCompleteSequence());
        }
    }

    /// <summary>
    /// Collects one thumbnail receiver per distinct URL for cartoon and song lessons, then waits
    /// for them all to load before Load goes on.
    /// </summary>
    private IEnumerator LoadPics()
    {
        var host = UnitySingleton<App>.Instance.ServerInfo.videoHost;

        var pics = new List<IReceiver>();
        var urls = new List<string>();

        foreach (var lesson in _topicModel.Lessons)
        {
            if (lesson.IntMode == "cartoon_int_mode" || lesson.IntMode == "song_int_mode")
            {
                var url = GetRewardThumbnailWebUrl(lesson.AssetSetId);
                if (string.IsNullOrEmpty(url) == false && !urls.Contains(url))
                {
                    pics.Add(new TexturesReceiver(lesson.AssetSetId, host, url));
                    urls.Add(url);
                }
            }
        }

        if (pics.Count > 0)
        {
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(pics, DataLoadingType.All));
        }
    }

    private void OnDestroy()
    {
        _sceneAudionListener.enabled = false;
        // Hands audio back to the app-level listener, since Load enabled this scene's listener and
        // Unity expects only one active AudioListener.
        UnitySingleton<App>.Instance.GetComponentInChildren<AudioListener>().enabled = true;
    }

    private IEnumerator WaitAndEnableInput()
    {
        yield return new WaitForEndOfFrame();

        if (!_lessonCompleteAnimationActive)
        {
            EnableInput(true);
        }
    }

    /// <summary>
    /// Called by each icon through UpdateLessonsList. Replaying a passed cartoon, feeding or song
    /// lesson costs a star; any other tap opens the lesson directly.
    /// </summary>
    private void OnLessonSelected(LessonIconController lessonIcon)
    {
        var lessonIntMode = lessonIcon.IntMode;
        string idLesson = lessonIcon.LessonID;

        var lessonModel = UnitySingleton<App>.Instance.MapModel.GetLesson(idLesson);
        
        if (lessonModel.isPassed)
        {
            if (lessonIntMode == "cartoon_int_mode" || lessonIntMode == "feeding" || lessonIntMode == "song_int_mode")
            {
                
                if (SessionBlocker.Instance.CurrentSessionBlocked)
                {
                    UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowSessionBlocked);
                }
                else
                {
                    // With no stars, the tap only plays the refusal sound and the counter's
                    // no_star animation.
                    if (Wallet.Instance.Stars > 0)
                    {
                        EnableInput(false);

                        var funIcon = lessonIcon as FunContentIconController;
                        
                        // Turns the icon's target from scene-camera world space into UI-camera
                        // world space, so the star flies from the UI counter to the icon.
                        Vector2 starPosInScreen =_sceneCamera.WorldToScreenPoint(funIcon.StarFlyTarget.position);
                        Vector3 starEndWorldPos = _uiCamera.ScreenToWorldPoint(starPosInScreen);
                        
                        var startWorldPos = _starCounterStarmoveCurve.transform.position;
                        starEndWorldPos.z = startWorldPos.z;
                        
                        // The single Bezier control point is the midpoint shifted in x by the
                        // height difference, so the flight bends sideways instead of following a
                        // straight line.
                        Vector3 controlPoint = Vector3.Lerp(startWorldPos, starEndWorldPos, 0.5f);
                        controlPoint.x += (starEndWorldPos.y - startWorldPos.y);

                        // The lesson loads only after the server withdrawal succeeds and the star
                        // reaches the icon. On failure, WithdrawStars re-enables input, and
                        // nothing loads.
                        WithdrawStars(() =>
                        {
                            _starCounterStarmoveCurve.gameObject.SetActive(true);
                            _starsCountText.text = Wallet.Instance.Stars.ToString();
                            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/star_counter_star_flight");
                            StartCoroutine(_starCounterStarmoveCurve.StartMove(_starCounterStarmoveCurve.transform,
                                startWorldPos, starEndWorldPos, new List<Vector3> { controlPoint }, () =>
                                {
                                    EnableInput(true);
                                    
                                    StartCoroutine(LoadLesson(idLesson));
                                }));
                        });
                    }
                    else
                    {
                        UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/incorrect_action");
                        _starCounterAnimator.SetTrigger("no_star");
                    }
                }

                return;
            }
        }

        StartCoroutine(LoadLesson(idLesson));
    }

    /// <summary>
    /// Shows the session-blocked window when blocked. Otherwise it sends the close event, shows the
    /// overlay and waits one second with input off, then re-enables input just before navigating to
    /// the lesson scene.
    /// </summary>
    private IEnumerator LoadLesson(string lessonID)
    {
        if (SessionBlocker.Instance.CurrentSessionBlocked)
        {
            UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager
                .WindowSessionBlocked);
        }
        else
        {
            AnalyticsService.CloseLessonSelectorEvent(_topicModel.Id);
            
            EnableInput(false);

            var context = new LessonScene.LessonSceneContext
            {
                LessonId = lessonID,
                TopicId = _topicModel.Id
            };

            (Scene.Instance as LessonSelectScene).ShowOverload();
            yield return new WaitForSeconds(1f);
            EnableInput(true);

            NavigationService.Navigate("lesson_scene", context);
        }
    }

    /// <summary>
    /// Gives each lesson an icon state. Passed lessons are Inactive. The first unpassed lesson
    /// within the unlockable count is Active, or NewUnlocked after a fresh completion, and the rest
    /// are Locked. An unpassed first lesson is always Active.
    /// </summary>
    private void UpdateLessonsList(MapTopicModel topicModel, out int lastUnlockedIconIndex)
    {
        lastUnlockedIconIndex = -1;

        var activeFound = false;
        var lessonsData = new List<LessonControllersContainer.IconData>();
        var numOfLessonCanBeUnlocked =
            UnitySingleton<App>.Instance.MapModel.GetNumOfLessonsThatCanBeUnlocked(
                UnitySingleton<App>.Instance.MapModel.GetPackageByTopic(_topicModel.Id), _topicModel);
        
        for (var i = 0; i < topicModel.Lessons.Count; ++i)
        {
            var lesson = topicModel.Lessons[i];

            LessonControllersContainer.IconState state;

            // Taking the first lesson here sets activeFound, so no later lesson can also become
            // Active.
            if (i == 0 && !lesson.isPassed)
            {
                state = LessonControllersContainer.IconState.Active;
                activeFound = true;
            }
            else if (lesson.isPassed)
            {
                state = LessonControllersContainer.IconState.Inactive;
            }
            else if (!activeFound && i < numOfLessonCanBeUnlocked)
            {
                activeFound = true;
                if (_newUnlockedLessonId != null)
                {
                    state = LessonControllersContainer.IconState.NewUnlocked;
                }
                else
                {
                    state = LessonControllersContainer.IconState.Active;
                }
            }
            else
            {
                state = LessonControllersContainer.IconState.Locked;
            }

            lessonsData.Add(new LessonControllersContainer.IconData(state, lesson));
            if (lessonsData[lessonsData.Count - 1].State ==  LessonControllersContainer.IconState.Active ||
                lessonsData[lessonsData.Count - 1].State ==  LessonControllersContainer.IconState.NewUnlocked)
            {
                lastUnlockedIconIndex = lessonsData.Count - 1;
            }
        }

        _lessonsList.UpdateLessonIcons(_iconsStartPosX, lessonsData, OnLessonSelected);
        // With no active icon, when every allowed lesson is passed, the index falls back to the
        // last unlockable lesson. For example, 20 lessons with 8 unlockable give 7.
        if (lastUnlockedIconIndex == -1)
        {
            lastUnlockedIconIndex = Mathf.Min(lessonsData.Count - 1, numOfLessonCanBeUnlocked - 1);
        }
    }

    /// <summary>
    /// Takes a slot index within the page and puts the overlay's edge half a spacing right of that
    /// icon's centre. Slot 1 with start -6.25 gives -6.25 + 15 - 3.75 = 5.
    /// </summary>
    private void UpdateDarkPosition(int unlockedIconIndex)
    {
        var posX = _iconsStartPosX + 7.5f * (unlockedIconIndex + 1) - 3.75f;
        // Past the last icon and with no pending unlock, the overlay moves 100 units further
        // right, away from the icons.
        if (unlockedIconIndex + 1 >= _lessonsList.IconsCount && _newUnlockedLessonId == null)
        {
            posX += 100;
        }

        _darkBackground.transform.position = new Vector3(posX,
            _darkBackground.transform.position.y, _darkBackground.transform.position.z);
        _darkBackground.UpdateByPosition();
    }

    /// <summary>
    /// Plays the star for the completed lesson, then reveals the next one. When the package limit
    /// blocks it, the star rises from this icon and the overlay turns into a moon.
    /// </summary>
    private IEnumerator UnlockNextLesson(int unlockIconIndex)
    {
        var package = UnitySingleton<App>.Instance.MapModel.GetPackageByTopic(_topicModel.Id);

        var passedItemsCount = _topicModel.Lessons.Count(item => item.isPassed == true);

        var numOfLessonCanBeUnlocked =
            UnitySingleton<App>.Instance.MapModel.GetNumOfLessonsThatCanBeUnlocked(package, _topicModel);
        // Unlocking needs both the passed count and the target index below the package's
        // unlockable count.
        bool canUnlock = passedItemsCount < numOfLessonCanBeUnlocked && unlockIconIndex < numOfLessonCanBeUnlocked;

        if (canUnlock)
        {
            _lessonCompleteAnimationActive = true;
            EnableInput(false);
            yield return BeginStarGainAnimation(unlockIconIndex - 1);

            // One icon spacing to the right of the overlay's current position.
            float targetX = _darkBackground.transform.position.x + 7.5f;
            if (unlockIconIndex >= _lessonsList.IconsCount)
            {
                targetX += 20.0f;
            }

            // A completion that fills a page goes to the next page by clicking its day button. The
            // 1-based _currentPageNum is the 0-based index of the next button, so 4 passed with 4
            // per page on page 1 clicks button 1.
            if ((passedItemsCount) % _lessonsPerPage == 0)
            {
                if (_currentPageNum < _daySelectButtons.Length)
                {
                    _daySelectButtons[_currentPageNum].GetComponent<Button>().onClick.Invoke();
                }
            }
            else
            {
                _darkBackground.MoveTo(TIME_TO_UNLOCK, targetX);
                yield return new WaitForSeconds(0.5f);
                _lessonsList.PlayIconWakeUpAnimation(unlockIconIndex);
                yield return new WaitForSeconds(0.4f);
            }
        }
        else
        {
            yield return BeginStarGainAnimation(unlockIconIndex);
            _darkBackground.AnimateTransformToMoon();
        }

        // Runs on every branch, then input is restored and the animation flag cleared, so the
        // end-of-frame enable may act again.
        _lessonsList.SwapIconForUnlock(unlockIconIndex);
        EnableInput(true);
        _lessonCompleteAnimationActive = false;
    }

    /// <summary>
    /// Input is never re-enabled here, because the sequence ends by navigating to the map.
    /// </summary>
    private IEnumerator TopicCompleteSequence()
    {
        _lessonCompleteAnimationActive = true;
        EnableInput(false);
        yield return new WaitForSeconds(0.8f);
        yield return BeginStarGainAnimation(_lessonsList.IconsCount - 1);
        ExitToMapOnTopicComplete();
    }

    private static void ExitToMapOnTopicComplete()
    {
        var sceneContext = new MapScene.MapSceneContext {State = BaseLesson.ResultState.Complete};
        NavigationService.Navigate("map", sceneContext);
    }

    /// <summary>
    /// Spawns the reward star over an icon and flies it to the progress bar's star. Indexes beyond
    /// the lesson list skip the no-star check.
    /// </summary>
    public IEnumerator BeginStarGainAnimation(int iconIndex)
    {
        if (iconIndex < _topicModel.Lessons.Count && _noStarLessons.Contains(_topicModel.Lessons[iconIndex].IntMode))
        {
            yield break;
        }

        var starPosition = _lessonsList.GetIconForUnlockPosition(iconIndex);

        // Converts through screen space so the UI-layer star appears over the icon in the scene.
        starPosition = _sceneCamera.WorldToScreenPoint(starPosition);
        starPosition = _uiCamera.ScreenToWorldPoint(starPosition);

        _starParent.transform.position = starPosition;

        yield return _starAnimator.SetTriggerAndWait("show", "show_exit");

        _starAnimator.SetTrigger("fly");

        // A new BezierCurveMove component is added to the star parent on each call, with a
        // one-second flight.
        var moveCurve = _starParent.gameObject.AddComponent<BezierCurveMove>();
        moveCurve.SetMoveTime(1f);
        var controlPoints = new List<Vector3> {starPosition + new Vector3(4.0f, -2.0f)};
        yield return moveCurve.StartMove(_starParent, starPosition, _progressBarStarTransform.position, controlPoints);
        // Shows the real wallet count, undoing the one-star-lower value Load displayed.
        _starsCountText.text = Wallet.Instance.Stars.ToString();
    }

    /// <summary>
    /// Touch, camera drag and the UI event system are always switched together.
    /// </summary>
    private void EnableInput(bool enable)
    {
        _easyTouch.enabled = enable;
        _cameraController.InputLocked = !enable;
        _eventSystem.enabled = enable;
    }

    private void NavigateToMap(BaseLesson.ResultState resultState)
    {
        var sceneContext = new MapScene.MapSceneContext {State = resultState};
        NavigationService.Navigate("map", sceneContext);
    }
    /// <summary>
    /// Joins the icon folder from the extended server info, the name and ".jpg", so "abc" becomes
    /// the folder followed by "abc.jpg".
    /// </summary>
    private static string GetRewardThumbnailWebUrl(string thumbName)
{
    string url = string.Empty;
    var builder = new StringBuilder(5);
    builder.Append(UnitySingleton<App>.Instance.ServerInfoExtended.imageFolders.assetTPIconsFolder);
    builder.Append(thumbName);
    builder.Append(".jpg");
    url = builder.ToString();
    return url;
}

    /// <summary>
    /// Shows the loading spinner during a server-only wallet withdrawal. On success it runs the
    /// handler; on failure it only re-enables input.
    /// </summary>
    private void WithdrawStars(Action onSuccessHandler)
    {
        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
        var receiver = new WalletWithdrawReceiver();
        var receiverList = new List<IReceiver> {receiver};

        StartCoroutine(AppDataProvider.Load(receiverList, DataLoadingType.AsyncFromServerOnly, isSuccess =>
        {
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
            if (isSuccess)
            {
                onSuccessHandler();
            }
            else
            {
                EnableInput(true);
            }
        }));
    }

    /// <summary>
    /// Tapping the current page's button does nothing. Otherwise input stays off from the start of
    /// the cloud animation until its end.
    /// </summary>
    private void ShowCloudsBeforePageChange(int newPageNum)
    {
        if (newPageNum == _currentPageNum)
        {
            return;
        }
        
        EnableInput(false);
        _cloudsAnimationEventHelper.gameObject.SetActive(true);
        // The first animation event, with the screen covered, swaps the page. The handler then
        // replaces itself, so the second event hides the clouds and restores input.
        _cloudsAnimationEventHelper.AnimationEvent += () =>
        {
            UpdateButtonsLayout();
            ShowPage(newPageNum);
            _cloudsAnimationEventHelper.UnsubscribeAllListeners();
            _cloudsAnimationEventHelper.AnimationEvent += () =>
            {
                _cloudsAnimationEventHelper.UnsubscribeAllListeners();
                _cloudsAnimationEventHelper.gameObject.SetActive(false);
                EnableInput(true);
            };
        };
    }

    /// <summary>
    /// Active day buttons are 390 wide and the others 280. The immediate rebuild makes the parent
    /// layout group apply the new widths this frame. This needs at least one button, since the
    /// layout group is found through the first.
    /// </summary>
    private void UpdateButtonsLayout()
    {
        foreach (var button in _daySelectButtons)
        {
            var trans = button.GetComponent<RectTransform>();

            var size = trans.sizeDelta;
            if (button.Active)
            {
                size.x = 390;
            }
            else
            {
                size.x = 280;
            }

            trans.sizeDelta = size;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(_daySelectButtons[0].GetComponentInParent<LayoutGroup>().rectTransform());
    }

    /// <summary>
    /// Shows only this page's icons and sets the overlay and camera. Page 2 with 4 per page covers
    /// lessons 4 to 7.
    /// </summary>
    private void ShowPage(int pageNum, bool updateDarkPosition = true)
    {
        _currentPageNum = pageNum;
        int pageLessonsStart = (pageNum - 1) * _lessonsPerPage;
        TopicLesson[] pageLessons = _topicModel.Lessons.Skip(pageLessonsStart).Take(_lessonsPerPage).ToArray();

        var lessonsIds = pageLessons.Select(item => item.Id).ToArray();
        _lessonsList.HideAllIconsExceptLessonsWithId(lessonsIds);
        
        // Counts passed lessons on the page, plus one when the active lesson falls on it, so a
        // page with only its active lesson still takes the first branch.
        int passedPageLessons = pageLessons.Count(item => item.isPassed);
        if (_activeLessonIndex >= pageLessonsStart && _activeLessonIndex < pageLessonsStart + _lessonsPerPage)
        {
            passedPageLessons++;
        }

        var camHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;
        float iconsOffset = 7.5f;
        // Same limit as in Load, recomputed without the half-spacing blocker extension.
        var cameraMaxPos = Mathf.Max(_iconsStartPosX, _iconsStartPosX + _topicModel.Lessons.Count / PAGES_NUM * iconsOffset - camHalfWidth - iconsOffset / 2.0f);

        float cameraPos = 0.0f;
        if (passedPageLessons > 0)
        {
            // Some lessons still open: the camera moves to the active icon and the overlay to its
            // slot. Active index 5 with 4 per page is slot 1.
            if (pageLessons.Count(item => !item.isPassed) > 0)
            {
                cameraPos = _lessonsList.GetIconPositionByIndex(_activeLessonIndex).x;
                if (updateDarkPosition)
                {
                    UpdateDarkPosition(_activeLessonIndex % _lessonsPerPage);
                }
            }
            else
            {
                if (_learningProgressBlockerActive)
                {
                    // On a fully passed page, only the furthest page under the blocker keeps the
                    // overlay just after its last icon and widens the camera range by a spacing.
                    // Other passed pages push the overlay past all slots.
                    if (pageNum == _maxPageAvailable)
                    {
                        UpdateDarkPosition(_lessonsPerPage - 1);
                        cameraMaxPos += iconsOffset;
                    }
                    else
                    {
                        UpdateDarkPosition(_lessonsPerPage + 5);
                    }
                }
                else
                {
                    UpdateDarkPosition(_lessonsPerPage + 5);
                }
                
                // float.MaxValue, the largest possible target, replaces an icon position.
                cameraPos = float.MaxValue;
            }
        }
        else
        {
            cameraPos = float.MinValue;
            if (updateDarkPosition)
            {
                // No passed or active lesson on the page: the overlay goes to slot -3, 18.75 units
                // left of the icon start, and the camera target is float.MinValue.
                UpdateDarkPosition(-3);
            }
        }

        _cameraController.UpdateCameraMaxPosition(cameraMaxPos);
        _cameraController.SetCameraPos(cameraPos, false);
        _cameraController.RepositionBackgroundObjects();
    }

    private void ReloadLessonSelectScene()
    {
        // MAP as the previous scene means the reload skips the unlock, star and remembered-lesson
        // handling in Load.
        LessonSelectScene.LessonSelectSceneContext context = new LessonSelectScene.LessonSelectSceneContext
        {
            TopicId = _topicModel.Id,
            NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.MAP
        };

        NavigationService.Navigate("lesson_select_scene", context);
    }
}
