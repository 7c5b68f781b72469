/*
 * Runs the lesson-select screen for one topic. Load reads the context left by the previous scene,
 * works out whether a lesson was just completed and which lesson comes next, builds the row of
 * lesson and reward icons, and places the dark timeline and the camera. It then starts the unlock,
 * topic-complete or gift-star coroutine. The star counter text starts below the wallet value, and
 * the animations add the missing stars back one by one. Replaying a passed fun lesson or an
 * already seen reward first withdraws one star on the server and then navigates. Input is gated
 * through EnableInput, and the coroutines coordinate through the lessonCompleteAnimationActive and
 * _waitLessonStarReceive flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LessonSelectSceneBehaviourOld : MonoBehaviour
{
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
    [SerializeField] private RewardScreenNew _rewardScreen;
    [SerializeField] private BezierCurveMove _starCounterStarmoveCurve;

    /// <summary>
    /// Filled in Load from the children of _farCloudsParent, each given a random alpha so the
    /// clouds look different on every visit.
    /// </summary>
    private SpriteRenderer[] _cloudSprites;

    /// <summary>
    /// Set while UnlockNextItem or TopicCompleteSequence runs, so WaitAndEnableInput does not turn
    /// input back on mid-animation.
    /// </summary>
    private bool lessonCompleteAnimationActive = false;
    private bool lessonOrRewardWasComplete = false;
    /// <summary>
    /// One second, used as the dark-background slide time, the flying-star move time and the pause
    /// before navigating to a lesson.
    /// </summary>
    private const float TIME_TO_UNLOCK = 1f;

    /// <summary>
    /// World X of the first icon's centre; icon i is centred at _iconsStartPosX + 7.5 * i, and the
    /// camera and the dark background use the same formula.
    /// </summary>
    private float _iconsStartPosX = 0;
    /// <summary>
    /// Id of the lesson after the one just completed; when non-null, that lesson's icon gets the
    /// NewUnlocked state and the dark background is not pushed off-screen.
    /// </summary>
    private string _unlockedLessonId = null;
    private const string FEEDING_GAME_SCENE_NAME = "feeding_game";
    private const string VIDEO_PLAYER_SCENE_NAME = "video_player_scene";
    private const string DANCE_GAME_SCENE = "dance_floor";
    private const string FEEDING_GAME_SCENE = "feeding_game";

    private MapTopicModel _topicModel;
    private EventSystem _eventSystem;

    /// <summary>
    /// Interaction modes whose completion gives no star, so Load does not hold one star back and
    /// BeginStarGainAnimation skips the flight for them.
    /// </summary>
    private readonly string[] _noStarLessons = new [] { "cartoon_int_mode", "dance_int_mode", "song_int_mode", "ar_dance_int_mode" };

    /// <summary>
    /// Raised by UnlockNextItem during the lesson-star animation; ShowStarsRewardIfNeeded waits on
    /// it so the gift's stars are counted after the lesson star.
    /// </summary>
    private bool _waitLessonStarReceive = false;

    private void OnEnable()
    {
        // Input is only restored after the first frame ends, and then only if no completion
        // animation has claimed it by then.
        StartCoroutine(WaitAndEnableInput());
    }

    public IEnumerator Load(NavigationContext navigationContext)
    {
        // The loading screen is shown here; Load itself never hides it.
        App.Instance.WindowManager.CurrentLoadingScreen.Show();
        _unlockedLessonId = null;
        lessonOrRewardWasComplete = false;
        UnlockableReward rewardForPassedLesson = null;

        var sceneContext = navigationContext.Params as LessonSelectScene.LessonSelectSceneContext;
        if (sceneContext != null)
        {
            // A pass is a return from a lesson with the Complete state; only then is the gift tied
            // to that lesson looked up.
            bool lessonPassed = sceneContext.NavigationPreviousScene == LessonSelectScene.LessonSelectSceneContext.PreviousScene.LESSON
                                && sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete;

            // Get received gifts
            if (lessonPassed) 
            {
                 rewardForPassedLesson = UnlockableRewards.Instance.GetRewardsForLesson(sceneContext.LessonId);
            }

            _topicModel = App.Instance.MapModel.GetTopic(sceneContext.TopicId);
            _lessonsList.ShowLessonsNumbers = true;

            // Pic preloading
            yield return LoadPics();

            _starsCountText.text = Wallet.Instance.Stars.ToString();

            // проверяем, что переход к этому топику был из урока, а не из экрана подарка
            if (sceneContext.NavigationPreviousScene == LessonSelectScene.LessonSelectSceneContext.PreviousScene.LESSON)
            {
                if (sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete)
                {
                    
                    // Marks a fresh completion; this changes the dark-background placement below
                    // and makes UpdateLessonsList show new rewards as NewUnlocked instead of
                    // Active.
                    lessonOrRewardWasComplete = true;
                    // задаем анимацию разблокировки для заблокированных активностей/подарков
                    TopicLesson lesson = _topicModel.Lessons.Find(item => item.Id == sceneContext.LessonId);
                    // Example: with five lessons and the completed one at index 2, lesson 3
                    // becomes _unlockedLessonId; completing the last lesson leaves it null.
                    int lessonIndex = _topicModel.Lessons.IndexOf(lesson);
                    if (lessonIndex + 1 < _topicModel.Lessons.Count)
                    {
                        _unlockedLessonId = _topicModel.Lessons[lessonIndex + 1].Id;
                    }

                    // Clearing the last opened lesson makes the camera centre on the active icon
                    // instead of the completed lesson.
                    AppSettings.Instance.UserSettings.LastOpenedLesson = string.Empty;
                }
                else if (sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Replayed
                         || sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Idle)
                {
                    // On a replay or an unfinished lesson, the camera centres back on that
                    // lesson's icon.
                    AppSettings.Instance.UserSettings.LastOpenedLesson = sceneContext.LessonId;
                }
            }
            else if (sceneContext.NavigationPreviousScene == LessonSelectScene.LessonSelectSceneContext.PreviousScene.REWARD_SCENE)
            {
                TopicLesson lesson = _topicModel.Lessons.Find(item => item.Id == sceneContext.LessonId);
                int lessonIndex = _topicModel.Lessons.IndexOf(lesson);
                // Coming back from the reward scene unlocks the next lesson only if the lesson is
                // found and is not the last one.
                if (sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete
                    && lessonIndex != -1 && lessonIndex + 1 < _topicModel.Lessons.Count)
                {
                    lessonOrRewardWasComplete = true;
                    _unlockedLessonId = _topicModel.Lessons[lessonIndex + 1].Id;
                }
            }
        }
        else
        {
            Debug.LogError("Navigation context no lesson select scene context");
        }

        // Lessons icons init

        float camHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;
        // Spacing between icon centres in world units; half of it, 3.75, is the margin from the
        // screen's left edge to the first icon.
        float iconsOffset = 7.5f;

        // Example: orthographicSize 5 and aspect 1.6 give camHalfWidth 8, so the first icon sits
        // at 3.75 - 8 = -4.25.
        _iconsStartPosX = iconsOffset/2 - camHalfWidth;

        int activeIconIndex;
        // The out index counts positions in the icon row, which includes reward icons, not just
        // lessons.
        UpdateLessonsList(_topicModel, out activeIconIndex);

        // Dark background init
        if (lessonOrRewardWasComplete)
        {
            _darkBackground.ShowIdleSun();
            if (_topicModel.IsCompleted && rewardForPassedLesson == null)
            {
                // When the topic is finished and no gift was earned, the dark edge stays after the
                // active icon; otherwise it starts one icon back so UnlockNextItem can slide it
                // forward.
                UpdateDarkPosition(activeIconIndex);
            }
            else
            {
                UpdateDarkPosition(activeIconIndex - 1);
            }
        }
        else
        {
            UpdateDarkPosition(activeIconIndex);
        }

        // Camera init
        float cameraMaxPos = Mathf.Max(_iconsStartPosX,
            _iconsStartPosX + _lessonsList.IconsCount * iconsOffset - camHalfWidth - iconsOffset/2);

        _cameraController.Init(cameraMaxPos, _lessonsList.transform.position.z);

        int iconNumToCenterOn = activeIconIndex;
        if (_topicModel.Lessons.Exists(item => item.Id == AppSettings.Instance.UserSettings.LastOpenedLesson))
        {
            // A remembered lesson takes priority over the active icon; coming from the reward
            // scene moves one icon further right.
            iconNumToCenterOn = _lessonsList.GetIconIndexByLessonID(AppSettings.Instance.UserSettings.LastOpenedLesson);
            if (sceneContext != null && sceneContext.NavigationPreviousScene == LessonSelectScene.LessonSelectSceneContext.PreviousScene.REWARD_SCENE)
            {
                ++iconNumToCenterOn;
            }
        }
        _cameraController.SetCameraPos(_iconsStartPosX + 7.5f * iconNumToCenterOn);

        // Reads the last lesson's reward, so the topic must have at least one lesson; a new reward
        // there also counts as something to unlock.
        var rewardForLastLesson = UnlockableRewards.Instance.GetRewardsForLesson(_topicModel.Lessons[_topicModel.Lessons.Count - 1].Id);
        bool newUnlockedRewardForLastLessonExistsAndActive = rewardForLastLesson != null && rewardForLastLesson.IsNew;
        if (_unlockedLessonId != null || newUnlockedRewardForLastLessonExistsAndActive)
        {
            // The unlock animation only runs after a real completion; otherwise the camera just
            // centres one icon left of the active one.
            if (activeIconIndex > -1 && sceneContext != null && sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete)
            {
                StartCoroutine(UnlockNextItem(activeIconIndex));
                _cameraController.SetCameraPos(_iconsStartPosX + 7.5f * activeIconIndex);
            }
            else
            {
                _cameraController.SetCameraPos(_iconsStartPosX + 7.5f * (activeIconIndex - 1));
            }
        } 
        else if (_topicModel.IsCompleted && lessonOrRewardWasComplete)
        {
            StartCoroutine(TopicCompleteSequence());
        }

        // Unique background init
        _cloudSprites = _farCloudsParent.GetComponentsInChildren<SpriteRenderer>();
        foreach (var cloudSprite in _cloudSprites)
        {
            Color transparentColor = cloudSprite.color;
            transparentColor.a = Random.Range(0.11f, 0.47f);
            cloudSprite.color = transparentColor;
        }

        var starsNum = Wallet.Instance.Stars;
        // determine whether last lesson awards the user with star or live mode was passed
        if (sceneContext != null && sceneContext.State == LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete
            && !_noStarLessons.Contains(_topicModel.Lessons.Find(l => l.Id == sceneContext.LessonId).IntMode))
        {
            starsNum = Wallet.Instance.Stars - 1;
        }
        
        if (rewardForPassedLesson != null)
        {
            if (rewardForPassedLesson is StarsPackReward gift)
            {
                starsNum -= gift.StarsCount;
            }

            _starsCountText.text = starsNum.ToString();
            StartCoroutine(ShowStarsRewardIfNeeded(rewardForPassedLesson));
        }
        else
        {
            _starsCountText.text = starsNum.ToString();
        }
        // This scene's listener is switched on here and handed back to the App's listener in
        // OnDestroy.
        _sceneAudionListener.enabled = true;

    }

    private IEnumerator LoadPics()
    {
        // Each TexturesReceiver is keyed by the lesson's AssetSetId and fetched from the video
        // host.
        var host = App.Instance.ServerInfo.videoHost;
        var pics = new List<IReceiver>();
        var urls = new List<string>();

        foreach (TopicLesson item in _topicModel.Lessons)
        {
            //play animation
            if (item.IntMode == "cartoon_int_mode" || item.IntMode == "song_int_mode")
            {
                var thumbName = GetRewardThumbnailWebUrl(item.AssetSetId);
                // The urls list keeps two lessons sharing an asset set from downloading the same
                // thumbnail twice.
                if (!string.IsNullOrEmpty(thumbName) && !urls.Contains(thumbName))
                {
                    pics.Add(new TexturesReceiver(item.AssetSetId, host, thumbName));
                    urls.Add(thumbName);
                }
            }
        }

        if (pics.Count > 0)
        {
            // Runs on CoroutinesManager's instance, and Load waits here until the batch finishes.
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(pics,
                DataLoadingType.Texture));
        }
    }

    private IEnumerator ShowStarsRewardIfNeeded(UnlockableReward gift)
    {
        // Only star-pack gifts get this sequence; any other gift type ends the coroutine at once.
        var starsReward = gift as StarsPackReward;
        var receiveCompleted = true;

        if (starsReward != null)
        {
            // wait when first session star received
            while (_waitLessonStarReceive)
            {
                // Yielding a plain value waits one frame, so this polls until UnlockNextItem has
                // finished the lesson star.
                yield return true;
            }

            EnableInput(false);
            // The gift is marked as seen before the screen opens, so UpdateLessonsList hides an
            // unlocked, seen star pack next time.
            gift.SetRewardIsNew(false);
            MusicPlaylistManager.StopPlaylist();

            receiveCompleted = false;
            var count = (gift as StarsPackReward).StarsCount;
            // The first callback restarts the map music and ends the wait below; the second adds
            // the pack's stars to the counter text.
            _rewardScreen.ShowGiftRewardScreen(
                $"{count}_star",
                () =>
                {
                    MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.MainMenuMapFunPlaylist);
                    receiveCompleted = true;
                },
                () =>
                {
                    var reward = gift as StarsPackReward;
                    _starsCountText.text = (int.Parse(_starsCountText.text) + reward.StarsCount).ToString();
                });

            while (!receiveCompleted)
            {
                yield return true;
            }

            // After a star-pack gift the screen always leaves for the map.
            ExitToMapOnTopicComplete();
        }
    }

    private void OnDestroy()
    {
        _sceneAudionListener.enabled = false;
        // Hands audio back to the App's own listener once this scene's listener is disabled.
        App.Instance.GetComponentInChildren<AudioListener>().enabled = true;
    }

    private IEnumerator WaitAndEnableInput()
    {
        yield return new WaitForEndOfFrame();
        if (!lessonCompleteAnimationActive)
        {
            EnableInput(true);
        }
    }

    private void OnLessonSelected(LessonIconController lessonIcon)
    {
        var intMode = lessonIcon.IntMode;
        var lessonId = lessonIcon.LessonID;

        TopicLesson lesson = App.Instance.MapModel.GetLesson(lessonId);

        // if lesson was passed - empty board left and stars limited
        if (lesson.isPassed
            && (intMode == "cartoon_int_mode"
                || intMode == "feeding"
                || intMode == "song_int_mode")) 
        {
            if (SessionBlocker.Instance.CurrentSessionBlocked)
            {
                App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowSessionBlocked, true);
            }
            else
            {
                if (Wallet.Instance.Stars > 0)
                {
                    EnableInput(false);

                    FunContentIconController icon = lessonIcon as FunContentIconController;
                    // The star flies from the counter to the icon: the icon's world point is taken
                    // to screen space with the scene camera and back to world space with the UI
                    // camera.
                    Vector2 worldToScreenPoint = _sceneCamera.WorldToScreenPoint(icon.StarFlyTarget.position);
                    Vector3 endPos = _uiCamera.ScreenToWorldPoint(worldToScreenPoint);
                    Vector3 startPos = _starCounterStarmoveCurve.transform.position;
                    endPos.z = startPos.z;
                    var controlPoint = Vector3.Lerp(startPos, endPos, 0.5f);
                    // Shifting the midpoint sideways by the vertical distance bows the Bezier path
                    // instead of a straight line.
                    controlPoint.x += (endPos.y - startPos.y);

                    // The counter and the flight only start after the server confirms the
                    // withdrawal; on failure WithdrawStars just restores input.
                    WithdrawStars(() =>
                    {
                        _starCounterStarmoveCurve.gameObject.SetActive(true);
                        _starsCountText.text = Wallet.Instance.Stars.ToString();
                        App.Instance.SoundPlayer.PlaySound("sfx/star_counter_star_flight");
                        StartCoroutine(_starCounterStarmoveCurve.StartMove(_starCounterStarmoveCurve.transform,
                            startPos, endPos, new List<Vector3>() {controlPoint},
                            () =>
                            {
                                EnableInput(true);
                                StartCoroutine(LoadLesson(lessonId));
                            }));
                    });
                }
                else
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/incorrect_action");
                    // With no stars nothing is withdrawn, and input was never disabled on this
                    // path.
                    _starCounterAnimator.SetTrigger("no_star");
                }
            }
        }
        else
        {
            StartCoroutine(LoadLesson(lessonId));
        }
    }

    private IEnumerator LoadLesson(string lessonID)
    {
        // Check for Session is over
        if (SessionBlocker.Instance.CurrentSessionBlocked)
        {
            App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowSessionBlocked, true);
        }
        else
        {
            AnalyticsService.CloseLessonSelectorEvent(_topicModel.Id);
            EnableInput(false);
            LessonScene.LessonSceneContext context = new LessonScene.LessonSceneContext
            {
                LessonId = lessonID,
                TopicId = _topicModel.Id
            };

            //Hack for freez lessons icon during animation transition
            var scene = Dramevio.Core.Scene.Instance as LessonSelectScene;
            // The overlay keeps the icons frozen while the transition plays, and input is turned
            // back on just before navigating.
            scene.ShowOverload();
            yield return new WaitForSeconds(TIME_TO_UNLOCK);
            EnableInput(true);
            NavigationService.Navigate("lesson_scene", context);
        }
    }
    
    private void UpdateLessonsList(MapTopicModel topicModel, out int lastUnlockedIconIndex)
    {
        // Stays -1 only if no icon is passed, active, new or unlocked; it is then set to the icon
        // count, one past the end.
        lastUnlockedIconIndex = -1;
        bool active = false;
        List<LessonControllersContainer.IconData> lessonIcons = new List<LessonControllersContainer.IconData>();
        bool activeOrNewMoonExists = false;
        bool newLockedMoonExists = false;

        int newLockedRewardIndex = int.MaxValue;
        for (int i = 0; i < topicModel.Lessons.Count; i++)
        {
            TopicLesson lesson = topicModel.Lessons[i];

            LessonControllersContainer.IconState iconState;
            
            // The first lesson is active while unpassed, even with nothing passed before it.
            if (i == 0 && !lesson.isPassed)
            {
                iconState = LessonControllersContainer.IconState.Active;
                active = true;
            }
            else if (lesson.isPassed)
            {
                lastUnlockedIconIndex = i;
                iconState = LessonControllersContainer.IconState.Inactive;
            }
            else
            {
                // The first unpassed lesson after the passed ones becomes Active, or NewUnlocked
                // when a lesson was just unlocked; every later unpassed lesson is Locked.
                if (!active && i < newLockedRewardIndex)
                {
                    active = true;
                    if (_unlockedLessonId != null)
                    {
                        iconState = LessonControllersContainer.IconState.NewUnlocked;
                        activeOrNewMoonExists = true;
                    }
                    else
                    {
                        iconState = LessonControllersContainer.IconState.Active;
                    }
                }
                else
                {
                    iconState = LessonControllersContainer.IconState.Locked;

                    if (!active && (i >= newLockedRewardIndex))
                    {
                        newLockedMoonExists = true;
                    }
                }
            }

            var lessonIconData = new LessonControllersContainer.IconData(iconState, lesson);
            lessonIcons.Add(lessonIconData);

            if (lessonIcons[lessonIcons.Count - 1].State == LessonControllersContainer.IconState.Active
                || lessonIcons[lessonIcons.Count - 1].State == LessonControllersContainer.IconState.NewUnlocked)
            {
                // Active and NewUnlocked icons override earlier passed ones as the last unlocked
                // index.
                lastUnlockedIconIndex = lessonIcons.Count - 1;
            }

            var icon = UnlockableRewards.Instance.GetRewardsForLesson(lesson.Id);
            if (icon != null)
            {
                // A reward icon is shown unless it is a star pack that is already unlocked and
                // seen.
                bool isStarReward = !(icon is StarsPackReward) || !icon.Unlocked || icon.IsNew;
                if (isStarReward)
                {
                    LessonControllersContainer.IconData iconData = new LessonControllersContainer.IconData(LessonControllersContainer.IconState.Locked, icon);
                    // A reward opens only after its lesson is passed. A new one becomes the active
                    // step and sets active, which locks the next lesson. Example: A passed, its
                    // new reward R, then B unpassed gives A Inactive, R NewUnlocked or Active, and
                    // B Locked.
                    if (lessonIconData.State == LessonControllersContainer.IconState.Inactive && icon.Unlocked)
                    {
                        if (icon.IsNew)
                        {
                            active = true;
                            iconData.State = lessonOrRewardWasComplete ? LessonControllersContainer.IconState.NewUnlocked : LessonControllersContainer.IconState.Active;
                        }
                        else
                        {
                            iconData.State = LessonControllersContainer.IconState.Inactive;
                        }
                    }
                    lessonIcons.Add(iconData);
                }
                
                // Looks at the last added icon, which is the lesson icon when the reward was
                // hidden, so a passed lesson still counts there.
                if (lessonIcons[lessonIcons.Count - 1].State != LessonControllersContainer.IconState.Locked)
                {
                    lastUnlockedIconIndex = lessonIcons.Count - 1;
                }
            }
        }

        // The row is rebuilt from _iconsStartPosX with both selection callbacks attached.
        _lessonsList.UpdateLessonIcons(_iconsStartPosX, lessonIcons, OnLessonSelected, OnRewardSelected);

        if (lastUnlockedIconIndex == -1)
        {
            lastUnlockedIconIndex = lessonIcons.Count;
        }

        if (newLockedMoonExists && !activeOrNewMoonExists)
        {
            _darkBackground.ShowIdleMoon();
        }
    }

    private void UpdateDarkPosition(int unlockedIconIndex)
    {
        // Places the dark edge halfway between icon i and the next one. Example: start -4.25 and
        // index 2 give -4.25 + 22.5 - 3.75 = 14.5.
        float newPos = _iconsStartPosX + 7.5f * (unlockedIconIndex + 1) - 3.75f;
        // Past the last icon, with nothing being unlocked, the dark background moves 100 units
        // right, out of view.
        if (unlockedIconIndex + 1 >= _lessonsList.IconsCount && _unlockedLessonId == null)
        {
            newPos = newPos + 100;
        }

        _darkBackground.transform.position = new Vector3(
            newPos,
            _darkBackground.transform.position.y,
            _darkBackground.transform.position.z);

        _darkBackground.UpdateByPosition();
    }

    private IEnumerator UnlockNextItem(int unlockIconIndex)
    {
        int passedItemsCount = _topicModel.Lessons.Count(item => item.isPassed == true);
        int numOfLessonCanBeUnlocked = Int32.MaxValue;
        // With the limit at Int32.MaxValue, canUnlock holds for any index below that value.
        bool canUnlock = passedItemsCount < numOfLessonCanBeUnlocked && unlockIconIndex < numOfLessonCanBeUnlocked;
        if (canUnlock)
        {
            //StarSubscriber logic for wait first star receive for show reward star
             _waitLessonStarReceive = true;

            lessonCompleteAnimationActive = true;
            EnableInput(false);

            // The icon before the one being unlocked decides the delay: a lesson plays the star
            // flight, and a reward just waits 0.8 s.
            bool receiveStar = _lessonsList.GetIconType(unlockIconIndex - 1) == LessonControllersContainer.IconType.LESSON;

            if (receiveStar)
            {
                yield return BeginStarGainAnimation(unlockIconIndex - 1);
            }
            else
            {
                yield return new WaitForSeconds(0.8f);
            }

            // Moves the dark edge one icon spacing right; unlocking beyond the last icon adds 20
            // units so it leaves the row.
            float targetX = _darkBackground.transform.position.x + 7.5f;
            if (unlockIconIndex >= _lessonsList.IconsCount)
            {
                targetX = targetX + 20f;
            }
            
            _darkBackground.MoveTo(TIME_TO_UNLOCK, targetX);

            // The wake-up animation starts halfway through the slide, and the icon is swapped 0.4
            // s later, before input comes back.
            yield return new WaitForSeconds(TIME_TO_UNLOCK / 2);
            _lessonsList.PlayIconWakeUpAnimation(unlockIconIndex);

            yield return new WaitForSeconds(0.4f);
            _lessonsList.SwapIconForUnlock(unlockIconIndex);

            EnableInput(true);
            lessonCompleteAnimationActive = false;
            _waitLessonStarReceive = false;
        }
    }

    private IEnumerator TopicCompleteSequence()
    {
        lessonCompleteAnimationActive = true;
        EnableInput(false);
        yield return new WaitForSeconds(0.8f);
        // Flies the star from the last icon, then leaves for the map with a Complete state.
        yield return BeginStarGainAnimation(_lessonsList.IconsCount - 1);
        ExitToMapOnTopicComplete();
    }

    private static void ExitToMapOnTopicComplete()
    {
        MapScene.MapSceneContext context = new MapScene.MapSceneContext
        {
            State = BaseLesson.ResultState.Complete
        };
        NavigationService.Navigate("map", context);
    }

    public IEnumerator BeginStarGainAnimation(int iconIndex)
    {
        // The index is checked against the lesson list, and no-star modes end the coroutine
        // without a flight or a counter change.
        if ((iconIndex < _topicModel.Lessons.Count) && _noStarLessons.Contains(_topicModel.Lessons[iconIndex].IntMode))
        {
            yield break;
        }
        
        Vector3 starPosition = _lessonsList.GetIconForUnlockPosition(iconIndex);
        starPosition = _sceneCamera.WorldToScreenPoint(starPosition);
        // Converts the icon's world position through screen space into the UI camera's world
        // space, where the star lives.
        starPosition = _uiCamera.ScreenToWorldPoint(starPosition);
        _starParent.transform.position = starPosition;
        yield return _starAnimator.SetTriggerAndWait("show", "show_exit");
        _starAnimator.SetTrigger("fly");
        // A new BezierCurveMove is added to _starParent on each call, timed to TIME_TO_UNLOCK.
        var moveCurve = _starParent.gameObject.AddComponent<BezierCurveMove>();
        moveCurve.SetMoveTime(TIME_TO_UNLOCK);
        var controlPoints = new List<Vector3>() { starPosition + new Vector3(4f, -2f) };
        yield return moveCurve.StartMove(_starParent, starPosition, _progressBarStarTransform.position, controlPoints);
        // Adds the held-back star by parsing the current counter text, which Load set to a plain
        // number.
        _starsCountText.text = (int.Parse(_starsCountText.text) + 1).ToString();
    }

    private void EnableInput(bool enable)
    {
        // Touch input and camera dragging are always locked and unlocked together.
        _easyTouch.enabled = enable;
        _cameraController.InputLocked = !enable;
    }

    private void NavigateToMap(BaseLesson.ResultState resultState)
    {
        MapScene.MapSceneContext context = new MapScene.MapSceneContext
        {
            State = resultState
        };

        NavigationService.Navigate("map", context);
    }

    private void OnRewardSelected(FunIconController rewardIcon)
    {
        // Only video, dancing-animal and food rewards navigate; any other type is ignored.
        if (rewardIcon.Reward is VideoReward)
        {
            OnVideoRewardSelected(rewardIcon);
        }
        else if (rewardIcon.Reward is DancingAnimalReward)
        {
            OnDanceRewardSelected(rewardIcon);
        }
        else if (rewardIcon.Reward is FoodReward)
        {
            OnFoodRewardSelected(rewardIcon);
        }
    }

    private void OnVideoRewardSelected(FunIconController rewardIcon)
    {
        VideoReward reward = rewardIcon.Reward as VideoReward;
        VideoPlaybackScene.VideoPlaybackSceneContext sceneContext = new VideoPlaybackScene.VideoPlaybackSceneContext
        {
            SceneToLoad = UnlockableRewards.Instance.GetRewardsForLesson(
                              _topicModel.Lessons[_topicModel.Lessons.Count - 1].Id) == reward && reward.IsNew
                          ? VideoPlaybackScene.VideoPlaybackSceneContext.SceneToLoadAfterComplete.REWARD
                          : VideoPlaybackScene.VideoPlaybackSceneContext.SceneToLoadAfterComplete.LESSON_SELECT,
            VideoReward = reward,
            TopicID = _topicModel.Id,
            RewardIsNew = reward.IsNew
        };

        OnRewardSelected(VIDEO_PLAYER_SCENE_NAME, rewardIcon, sceneContext);
    }

    private void OnDanceRewardSelected(FunIconController rewardIcon)
    {
        DancingAnimalReward reward = rewardIcon.Reward as DancingAnimalReward;
        AnimalDanceScene.DanceSceneContext context = new AnimalDanceScene.DanceSceneContext
        {
            SceneToLoad = UnlockableRewards.Instance.GetRewardsForLesson(
                              _topicModel.Lessons[_topicModel.Lessons.Count - 1].Id) == reward && reward.IsNew
                          ? AnimalDanceScene.DanceSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE
                          : AnimalDanceScene.DanceSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE,

            DanceReward = reward,
            TopicID = _topicModel.Id,
            RewardIsNew = reward.IsNew
        };
        OnRewardSelected(DANCE_GAME_SCENE, rewardIcon, context);
    }

    private void OnFoodRewardSelected(FunIconController rewardIcon)
    {
        var reward = rewardIcon.Reward as FoodReward;
        var context = new FeeadingMiniGameScene.FeedingGameSceneContext
        {
            SceneToLoad = UnlockableRewards.Instance.GetRewardsForLesson(
                              _topicModel.Lessons[_topicModel.Lessons.Count - 1].Id) == reward && reward.IsNew
                          ? FeeadingMiniGameScene.FeedingGameSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE
                          : FeeadingMiniGameScene.FeedingGameSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE,

            FoodRewardInfoFromLessonSelect = reward,
            LessonSelectTopicID = _topicModel.Id,
            RewardIsNew = reward.IsNew
        };
        OnRewardSelected(FEEDING_GAME_SCENE, rewardIcon, context);
    }

    private void OnRewardSelected(string navigateSceneName, FunIconController rewardIcon, object sceneContext)
    {
        EnableInput(false);

        Action navigateToScene = () =>
        {
            EnableInput(true);
            // Close topic on leaving it
            AnalyticsService.CloseLessonSelectorEvent(_topicModel.Id);
            NavigationService.Navigate(navigateSceneName, sceneContext);
        };
        
        // if reward was new, was opened for the first time
        if (rewardIcon.Reward.IsNew)
        {
            navigateToScene();
            rewardIcon.Reward.SetRewardIsNew(false);
        }
        // limit stars on old rewards
        else if (Wallet.Instance.Stars > 0) 
        {
            Vector2 worldToScreenPoint = _sceneCamera.WorldToScreenPoint(rewardIcon.StarFlyTarget.position);
            Vector3 endPos = _uiCamera.ScreenToWorldPoint(worldToScreenPoint);

            Vector3 startPos = _starCounterStarmoveCurve.transform.position;
            endPos.z = startPos.z;
            var controlPoint = Vector3.Lerp(startPos, endPos, 0.5f);
            controlPoint.x += (endPos.y - startPos.y);

            // Waiting star withdraw from server and after that replay reward another one time
            WithdrawStars(() =>
            {
                            
                _starCounterStarmoveCurve.gameObject.SetActive(true);
                _starsCountText.text = Wallet.Instance.Stars.ToString();

                App.Instance.SoundPlayer.PlaySound("sfx/star_counter_star_flight");
                StartCoroutine(_starCounterStarmoveCurve.StartMove(
                    _starCounterStarmoveCurve.transform,
                    startPos,
                    endPos,
                    new List<Vector3>() {controlPoint},
                    navigateToScene));
            });
        }
        else
        {
            // With no stars the tap does nothing beyond restoring input.
            EnableInput(true);
        }
    }

    private static string GetRewardThumbnailWebUrl(string thumbName)
    {
        string thumbAddr = string.Empty;
        var builder = new System.Text.StringBuilder(5);
        // Joins the thumbnail folder, the asset set id and ".jpg"; the result is a relative name
        // resolved against the host in LoadPics.
        builder.Append(App.Instance.ServerInfoExtended.imageFolders.assetTPIconsFolder);
        builder.Append(thumbName);
        builder.Append(".jpg");
        thumbAddr = builder.ToString();
        return thumbAddr;
    }

    private void WithdrawStars(Action onSuccessHandler)
    {
        App.Instance.WindowManager.CurrentLoadingSpin.Show();
        // The -1 asks for one star; the success callback then reads the updated
        // Wallet.Instance.Stars for the counter.
        WalletWithdrawReceiver receiver = new WalletWithdrawReceiver(-1);
        var receivers = new List<IReceiver> {receiver};
        StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.Common, isSuccess =>
        {
            // The spinner is hidden in both cases; on failure input is restored and nothing else
            // happens.
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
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
}
