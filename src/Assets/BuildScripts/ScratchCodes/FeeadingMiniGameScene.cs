/*
 * Runs the panda feeding minigame. DidLoad stores the navigation context, hooks EasyTouch drag
 * events, sets the camera trigger for the screen aspect and starts loading; once the data is
 * loaded, the panda screen controller starts the minigame. StartFeedingGame creates the food
 * objects, gives newly unlocked foods a StrongLike reaction, fills the fridge and opens it. Each
 * drag start grabs a food item, and each drag end feeds it to the panda, drops it or sends it
 * back. Reactions are cached per session, one restartable coroutine drives the idle emotions, and
 * the farewell runs once the fridge's active food list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Dramevio;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool;
using Dramevio.Core;
using Dramevio.Common;
using Dramevio.Common.Resources;
using UnityEngine;

public class FeeadingMiniGameScene : MiniGameScene
{
    [SerializeField] private Animator _animator;
    [SerializeField] private Following _following;
    [SerializeField] private PandaController _pandaController;
    [SerializeField] private FridgeController _fridge;
    [SerializeField] private Transform _rightWall;
    [SerializeField] private PandaMetascreenController _pandaScreenController;
    [SerializeField] private BasketType _defaultBasketType = BasketType.Medium;
    [SerializeField] private float _delayBeforeStart = 1f;

    /// <summary>
    /// Load compares this value with 2; at 2 it leaves for the main menu before the minigame
    /// starts.
    /// </summary>
    [HideInInspector]
    public int CheckSignInStatus = 3;

    /// <summary>
    /// Set by StartFeedingGame and passed both to the fridge when food is created and to the
    /// farewell analytics as "Package".
    /// </summary>
    private BasketType _currentPreset;
    /// <summary>
    /// True from GrabObject until OnDragEnd, while _following moves the grabbed food; a new drag
    /// start during this time ends the current drag instead.
    /// </summary>
    private bool _isFollowing;
    /// <summary>
    /// Per-session reaction cache, so a food keeps the same reaction for the rest of the scene. New
    /// rewards are preset to StrongLike, and OnDragStrart reads it without adding to it.
    /// </summary>
    private Dictionary<FoodsSettings.FoodTypes, Reactions> _reactionForSession = new Dictionary<FoodsSettings.FoodTypes, Reactions>();
    /// <summary>
    /// Handle of the single running WaitToEmotion loop, so a new emotion timer can stop the old one
    /// first.
    /// </summary>
    private Coroutine _timerToEmotion;
    private FeedingGameSceneContext _sceneContext;
    private String _lessonSelectTopicID;

    public const string FEEDING_GAME_NAME = "feeding_game";
    public const string SceneName = FEEDING_GAME_NAME;

    /// <summary>
    /// Seconds; used as the first delay after a grab and as the repeat interval after a meal or
    /// drop.
    /// </summary>
    private const float TIME_TO_HUNGRY_AFTER_EAT = 10f;
    private const float TIME_TO_HUNGRY = 10f;
    private const float TIME_TO_GIVE_MEAL = 3f;
    /// <summary>
    /// Seconds waited after the last food is removed before SayFarewell is called.
    /// </summary>
    private const float FAREWELL_ANIM_TIME = 2.133f;
    
    /// <summary>
    /// Physics layer that UpdateRightColliderPosition raycasts against.
    /// </summary>
    private const string COLLIDER_LAYER_NAME = "feeding_plane";

    /// <summary>
    /// Animator trigger names chosen by screen aspect in SetCameraOnStart and OpenFridgeonStart.
    /// </summary>
    private const string SCREEN_NON_WIDE = "screen_non_wide";
    private const string SCREEN_WIDE = "screen_wide";
    private const string SCREEN_ULTRA_WIDE = "screen_ultra_wide";

    private const string OPEN_FRIDGE_NARROW = "open_non_wide";
    private const string OPEN_FRIDGE_WIDE = "open_wide";
    private const string OPEN_FRIDGE_ULTRA_WIDE = "open_ultra_wide";

    public enum BasketType
    {
        Small,
        Medium,
        Large
    }

    public enum Reactions
    {
        Decline,
        StrongDislike,
        Dislike,
        Like,
        StrongLike
    }

    public enum WaitingType
    {
        Hungry,
        FollowDecline,
        FollowMeal,
        FollowLikeMeal,
        FollowDislike
    }

    public class FeedingGameSceneContext
    {
        public enum SceneToLoadAfterComplete
        {
            LESSON_SELECT_SCENE,
            FUN_SELECTION_SCENE,
            MAP_SCENE
        }

        public SceneToLoadAfterComplete SceneToLoad;
        public FoodReward FoodRewardInfoFromLessonSelect;
        public string LessonSelectTopicID;
        public bool RewardIsNew;
    }

    public BasketType CurrentPreset
    {
        get { return _currentPreset; }
    }

    /// <summary>
    /// Asks FoodsSettings only on the first request for a food, then answers from the cache.
    /// Example: if the carrot first comes back as Dislike, every later drop of a carrot in this
    /// scene also gives Dislike.
    /// </summary>
    private Reactions GetReaction(FoodsSettings.FoodTypes food)
    {
        if (_reactionForSession.ContainsKey(food))
        {
            return _reactionForSession[food];
        }
        else
        {
            var reaction = FoodsSettings.Instance.GetReaction(food);
            _reactionForSession.Add(food, reaction);
            return reaction;
        }
    }

    /// <summary>
    /// If Params is not a FeedingGameSceneContext, _sceneContext and _lessonSelectTopicID stay
    /// unset; ExitFeedingGame and ExitToLessonSelectScene read both.
    /// </summary>
    public override void DidLoad(NavigationContext context)
    {
        base.DidLoad(context);

        var c = context.Params as FeedingGameSceneContext;

        if (c != null)
        {
            _sceneContext = c;
            _lessonSelectTopicID = c.LessonSelectTopicID;
        }

        MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.PandaPlaylist);
        // EasyTouch events are static, so these handlers are removed again in OnDestroy.
        EasyTouch.On_DragStart += OnDragStrart;
        EasyTouch.On_DragEnd += OnDragEnd;
        // The camera trigger is set before loading starts; loading then continues as coroutines.
        SetCameraOnStart();
        StartCoroutine(LoadBaseData());
    }

    /// <summary>
    /// Removes the drag handlers so EasyTouch no longer calls into this scene after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        EasyTouch.On_DragStart -= OnDragStrart;
        EasyTouch.On_DragEnd -= OnDragEnd;
    }

    /// <summary>
    /// Calls when back button was pressed
    /// </summary>
    public override bool OnBackButton()
    {
        // Handled only when the base class accepts the press. The first press opens the left
        // panel, and a press while it is open runs the panel's back action, which leads to
        // ExitFeedingGame.
        if (base.OnBackButton())
        {
            if (LocalUIObjects.Instance.LeftButtonPanel.IsOpened)
            {
                LocalUIObjects.Instance.LeftButtonPanel.ButonBack();
            }
            else
            {
                LocalUIObjects.Instance.LeftButtonPanel.IsOpened = true;
            }
            return true;
        }
        return false;
    }

    #region Loading
    /// <summary>
    /// Shows the loading screen, rebuilds the available food ids and waits for
    /// AppDataProvider.LoadScene. Only after that does it start Load, which hides the loading
    /// screen at its end.
    /// </summary>
    private IEnumerator LoadBaseData()
    {
        App.Instance.WindowManager.CurrentLoadingScreen.Show();
        UpdateAvailableFoodList();
        yield return StartCoroutine(AppDataProvider.LoadScene(this));
        StartCoroutine(Load());
    }

    private IEnumerator Load()
    {
        // Returns early, so the loading screen shown in LoadBaseData is not hidden here.
        if (CheckSignInStatus == 2)
        {
            NavigationService.Navigate("MainMenuScene", "multi_login_error");
            yield break;
        }

        // Waits one frame before the screenshot for the blurred background is taken.
        yield return null;
        LocalUIObjects.Instance.BluredBackground.MakeScreenshot();
        LocalUIObjects.Instance.UICamera.clearFlags = CameraClearFlags.Nothing;
        // Pressing the panel's back button sends an analytics event and leaves through
        // ExitFeedingGame.
        LocalUIObjects.Instance.LeftButtonPanel.OnButtonBack += () =>
        {
            AnalyticsService.SendEvent("PandaMetascreenBack");
            ExitFeedingGame();
        };
        // The loading screen stays up until the panda screen controller's StartMinigame coroutine
        // has finished.
        yield return CoroutinesManager.Instance.StartCoroutine(_pandaScreenController.StartMinigame());
        App.Instance.WindowManager.CurrentLoadingScreen.Hide();
    }

    public IEnumerator StartFeedingGame()
    {
        yield return StartFeedingGame(_defaultBasketType);
    }

    /// <summary>
    /// Food prefabs are created only when IsNeedLoading is true, one after another. Otherwise an
    /// empty list goes to the fridge.
    /// </summary>
    public IEnumerator StartFeedingGame(BasketType basketType)
    {
        _currentPreset = basketType;
        List<GameObject> objects = new List<GameObject>();
        if (IsNeedLoading)
        {
            var resources = ResourcesManifestManager.GetResourcesForMinigame("feeding_minigame", AvailableObjects);
            foreach (var res in resources)
            {
                yield return CoroutinesManager.Instance.StartCoroutine(CreateObject(res.key, (go) => { objects.Add(go); }));
            }
        }

        //Make New to StrongLike
        List<FoodsSettings.FoodTypes> newsTipes = new List<FoodsSettings.FoodTypes>();
        // Each unlocked food reward still flagged new gets a StrongLike reaction for this session,
        // has its new flag cleared, and then progress is saved once. The panda therefore reacts
        // strongly to such a food only on the first session after it is unlocked.
        foreach (FoodReward info in UnlockableRewards.Instance.GetUnlockedReward<FoodReward>())
        {
            if (info.IsNew)
            {
                newsTipes.Add(info.FoodType);
                _reactionForSession.Add(info.FoodType, Reactions.StrongLike);
                print("Strong like added for: " + info.FoodType);
                info.SetRewardIsNew(false, true);
            }
        }
        UnlockableRewards.Instance.SaveProgress();

        LoadFood(objects, newsTipes, _currentPreset);
        OpenFridgeonStart();
        // Waits _delayBeforeStart seconds after the fridge is opened before the panda looks at it
        // and plays the welcome.
        yield return new WaitForSeconds(_delayBeforeStart);
        _following.LookAtFriedge();
        _pandaController.Welcome();
    }

    #endregion

    #region Exit minigame

    /// <summary>
    /// Clears the input block that TryRemoveActiveFood sets when the food runs out, then picks the
    /// destination from the stored context.
    /// </summary>
    public void ExitFeedingGame()
    {
        App.Instance.InputBlocker.IsBlocked = false;

        if (_sceneContext.SceneToLoad == FeedingGameSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE)
        {
            ExitToFunSelectScene();
        }
        else if (_sceneContext.SceneToLoad == FeedingGameSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE)
        {
            ExitToLessonSelectScene();
        }
        else if (_sceneContext.SceneToLoad == FeedingGameSceneContext.SceneToLoadAfterComplete.MAP_SCENE)
        {
            ExitToMapScene();
        }
    }

    /// <summary>
    /// Returns to the map with the lesson state set to Complete.
    /// </summary>
    private void ExitToMapScene()
    {
        var sceneToLoad = "map";
        var params1 = new MapScene.MapSceneContext();
        params1.State = BaseLesson.ResultState.Complete;

        NavigationService.Navigate(sceneToLoad, params1);
    }

    private void ExitToFunSelectScene()
    {
        NavigationService.Navigate("fun_selection_scene", FEEDING_GAME_NAME);
    }

    /// <summary>
    /// Returns to lesson select as coming from the reward scene. RewardIsNew true gives the LEARN
    /// state, and false gives CHALLENGE.
    /// </summary>
    private void ExitToLessonSelectScene()
    {
        var sceneToLoad = "lesson_select_scene";
        var params1 = new LessonSelectScene.LessonSelectSceneContext();
        params1.NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.REWARD_SCENE;
        params1.TopicId = _lessonSelectTopicID;
        params1.LessonId = _sceneContext.FoodRewardInfoFromLessonSelect.LessonId;
        params1.State = _sceneContext.RewardIsNew ? LessonSelectScene.LessonSelectSceneContext.LevelResultState.LEARN : LessonSelectScene.LessonSelectSceneContext.LevelResultState.CHALLENGE;
        NavigationService.Navigate(sceneToLoad, params1);
    }

    #endregion

    #region Food methods 

    /// <summary>
    /// The fridge creates the food and returns its list of active items; TryRemoveActiveFood counts
    /// this list down to trigger the farewell.
    /// </summary>
    private void LoadFood(List<GameObject> food, List<FoodsSettings.FoodTypes> newsTypes, BasketType basketType)
    {
        _activeFood = _fridge.CreateFood(food, newsTypes, basketType);
    }

    private List<PickedFood> _activeFood;


    /// <summary>
    /// A declined food stays where it is. Any other reaction removes the food from the active list,
    /// gives its particle gradient to the panda and destroys it. The reaction animation plays in
    /// both cases, while foods that FoodsSettings does not know are ignored.
    /// </summary>
    private void Food_OnSubmit(PickedFood food)
    {
        if (FoodsSettings.Instance.IsExist(food.FoodType))
        {
			Reactions reaction = GetReaction(food.FoodType);
			if (reaction != Reactions.Decline)
            {
                TryRemoveActiveFood(food);
                _pandaController.CurrentGradient = food.ParticlesGradient;

                Destroy(food.gameObject);
            }
            ShowReaction(reaction);
        }
    }

    #endregion

    #region Work with interactive objects

    /// <summary>
    /// Ignored when there is no picked object or input is blocked. Only cached reactions are
    /// checked: a cached Like or StrongLike gives FollowLikeMeal, and anything else gives
    /// FollowMeal. The emotion first fires after 10 s and then repeats every 3 s.
    /// </summary>
    private void OnDragStrart(Gesture gest)
    {
        if (gest != null && gest.pickedObject != null && !App.Instance.InputBlocker.IsBlocked)
        {
            if (_isFollowing)
            {
                OnDragEnd(null);
                return;
            }
            var foodComponentInParent = gest.pickedObject.GetComponentInParent<PickedFood>();
            if (foodComponentInParent)
            {
                var reaction = WaitingType.FollowMeal;
                if (_reactionForSession.ContainsKey(foodComponentInParent.FoodType))
                {
                    if (_reactionForSession[foodComponentInParent.FoodType] == Reactions.Like ||
                        _reactionForSession[foodComponentInParent.FoodType] == Reactions.StrongLike)
                    {
                        reaction = WaitingType.FollowLikeMeal;
                    }
                }
                StartWaitingEmotion(TIME_TO_HUNGRY_AFTER_EAT, TIME_TO_GIVE_MEAL, reaction);
                GrabObject(foodComponentInParent);
            }
        }
    }

    /// <summary>
    /// Detaches the food from its parent so _following can move it freely and opens the panda's
    /// mouth. All child colliders are disabled while the food is dragged. Gravity is switched off
    /// and both velocities are zeroed so physics does not pull the item away from the finger. Its z
    /// is set to 0.3.
    /// </summary>
    private void GrabObject(PickedFood obj)
    {
        obj.transform.parent = null;
        _following.StartFollow(obj.transform);
        _isFollowing = true;
        _pandaController.OpenMouth();
        var pickComponent = obj.GetComponent<PickedFood>();
        if (pickComponent)
        {
            pickComponent.Grab();
        }
        var collidersInChildren = obj.GetComponentsInChildren<Collider>();
        foreach (var cld in collidersInChildren)
        {
            if (cld)
            {
                cld.enabled = false;
            }
        }
        var rigidbody = obj.GetComponent<Rigidbody>();

        if (rigidbody)
        {
            rigidbody.useGravity = false;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
        }

        Vector3 pos = obj.transform.position;
        obj.transform.position = new Vector3(pos.x, pos.y, 0.3f);
    }

    /// <summary>
    /// Always stops the emotion timer and ends following. If the mouth closed and the panda allows
    /// eating, a known food that is not declined is eaten and Hungry starts after 10 s. A declined
    /// food is dropped, and an unknown food gets Decline and is dropped; both start Hungry after 3
    /// s. Otherwise the food is returned or dropped, as decided below.
    /// </summary>
    private void OnDragEnd(Gesture gest)
    {
        if (_isFollowing)
        {
            StopWaitingEmotion();
            GameObject obj = _following.EndFollow();
            _isFollowing = false;
            bool isMouthClosed = _pandaController.CloseMouth();
            if (obj)
            {
                var foodComponentInParent = obj.GetComponent<PickedFood>();
                if (isMouthClosed && _pandaController.IsUnlockingForEat)
                {
                    if (FoodsSettings.Instance.IsExist(foodComponentInParent.FoodType))
                    {
                        Reactions reaction = GetReaction(foodComponentInParent.FoodType);
                        if (reaction != Reactions.Decline)
                        {
                            TryRemoveActiveFood(foodComponentInParent);
                            _pandaController.CurrentGradient = foodComponentInParent.ParticlesGradient;
                            Destroy(obj);
                            StartWaitingEmotion(TIME_TO_HUNGRY, TIME_TO_HUNGRY_AFTER_EAT, WaitingType.Hungry);
                        }
                        else
                        {
                            DropObject(obj);
                            StartWaitingEmotion(TIME_TO_GIVE_MEAL, TIME_TO_HUNGRY_AFTER_EAT, WaitingType.Hungry);
                        }
                        ShowReaction(reaction);
                    }
                    else
                    {
                        _pandaController.Decline();
                        StartWaitingEmotion(TIME_TO_GIVE_MEAL, TIME_TO_HUNGRY_AFTER_EAT, WaitingType.Hungry);
                        DropObject(obj);
                    }
                }
                else
                {
                    // Only x is compared: if the mesh's right edge passes the fridge's left bound,
                    // the food goes back. Example: max.x 2.5 against a fridge min.x of 2.0 calls
                    // ComeBack, while 1.8 drops it.
                    Vector3 maximum = obj.GetComponentInChildren<MeshRenderer>().bounds.max;
                    Vector3 pegMin = _fridge.GetFridgeBoundMin;
                    Vector3 maxObj = new Vector3(pegMin.x, _following.DrugTargetBoundsMax.y,
                        _following.DrugTargetBoundsMax.z);
                    if (maximum.x > maxObj.x) foodComponentInParent.ComeBack();
                    else DropObject(obj);
                    StartWaitingEmotion(TIME_TO_GIVE_MEAL, TIME_TO_HUNGRY_AFTER_EAT, WaitingType.Hungry);
                }
            }
        }
        // Runs on every drag end, even when nothing was being followed.
        _following.LookAtCentre();
    }

    /// <summary>
    /// Schedules the food's destruction, and its callback removes the item from the active list so
    /// the count can reach zero. Colliders are enabled again and child colliders become solid,
    /// while the root collider keeps its trigger setting. Gravity makes the food fall.
    /// </summary>
    private void DropObject(GameObject obj)
    {
        var food = obj.GetComponent<PickedFood>();
        if (food)
        {
            food.DestroyAfterTime((pos) =>
            {
                TryRemoveActiveFood(food);
            });
        }

        var collidersInChildren = obj.GetComponentsInChildren<Collider>();
        foreach (var cld in collidersInChildren)
        {
            if (cld)
            {
                cld.enabled = true;
                if (cld.gameObject != obj)
                {
                    cld.isTrigger = false;
                }
            }
        }
        var rigidbody = obj.GetComponent<Rigidbody>();
        if (rigidbody)
        {
            rigidbody.useGravity = true;
        }
    }

    #endregion

    /// <summary>
    /// When the last active item is removed, input is blocked and SayFarewell runs after 2.133 s
    /// with the basket preset and "Food finished" as its parameters. The block is cleared again in
    /// ExitFeedingGame.
    /// </summary>
    private void TryRemoveActiveFood(PickedFood food)
    {
        if (_activeFood.Contains(food))
        {
            _activeFood.Remove(food);
        }
        if (_activeFood.Count == 0)
        {
            App.Instance.InputBlocker.IsBlocked = true;
            StartCoroutine(Wait(FAREWELL_ANIM_TIME, () =>
            {
                _pandaController.SayFarewell(new Dictionary<string, object>
                {
                    {"Package", _currentPreset },
                    {"FinishType", "Food finished" }
                });
            }));

        }
    }

    /// <summary>
    /// Calls onFire after the delay, doing nothing if it is null.
    /// </summary>
    private IEnumerator Wait(float time, Action onFire)
    {
        yield return new WaitForSeconds(time);
        if (onFire != null)
        {
            onFire();
        }
    }

    #region Utils

    /// <summary>
    /// Loads the prefab by id, instantiates it under this scene and looks up every material's
    /// shader again by name with Shader.Find. Renderer.materials gives per-renderer material
    /// instances, while the Anima2D loop edits the shared materials. onCreted is called even when
    /// the instance is null, and the coroutine finishes without yielding.
    /// </summary>
    private IEnumerator CreateObject(string id, System.Action<GameObject> onCreted)
    {
        var objectLink = UnitySingleton<ResourceManager>.Instance.GetResourceValue<GameObject>(id);
        var objectGo = Instantiate(objectLink);

        if (objectGo != null)
        {
            Debug.Log("instantinate " + objectGo.name);
            objectGo.transform.parent = this.transform;

            //Refreshing shaders aka magenta-color-fix
            Renderer[] toShader = objectGo.GetComponentsInChildren<Renderer>(true);

            foreach (Renderer r in toShader)
            {
                foreach (Material m in r.materials)
                {
                    string shaderName = m.shader.name;

                    Shader fixedShader = Shader.Find(shaderName);
                    if (fixedShader != null)
                        m.shader = fixedShader;
                    else
                        Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + m.name);
                }
            }
            //Refreshing all 2d shaders 
            Anima2D.SpriteMeshInstance[] toShader2d = objectGo.GetComponentsInChildren<Anima2D.SpriteMeshInstance>();

            foreach (var r in toShader2d)
            {
                foreach (var m in r.sharedMaterials)
                {
                    string shaderName = m.shader.name;

                    Shader fixedShader = Shader.Find(shaderName);
                    if (fixedShader != null)
                        m.shader = fixedShader;
                    else
                        Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + m.name);
                }
            }

        }
        if (onCreted != null)
        {
            onCreted(objectGo);
        }

        yield break;
    }

    /// <summary>
    /// Narrow, Wide and ExtraWide map to their own triggers, and any other aspect falls back to
    /// screen_wide. Example: ExtraWide gives screen_ultra_wide.
    /// </summary>
    private void SetCameraOnStart()
    {
        AppSettings.ScreenAspects aspect = AppSettings.Instance.ScreenAspect;
        string animTrigger = SCREEN_WIDE;
        switch (aspect)
        {
            case AppSettings.ScreenAspects.Narrow:
                animTrigger = SCREEN_NON_WIDE;
                break;
            case AppSettings.ScreenAspects.Wide:
                animTrigger = SCREEN_WIDE;
                break;
            case AppSettings.ScreenAspects.ExtraWide:
                animTrigger = SCREEN_ULTRA_WIDE;
                break;
            default:
                animTrigger = SCREEN_WIDE;
                break;
        }
        _animator.SetTrigger(animTrigger);
    }

    /// <summary>
    /// Unlike SetCameraOnStart, an unmatched aspect falls back to the narrow fridge animation here.
    /// </summary>
    private void OpenFridgeonStart()
    {
        AppSettings.ScreenAspects aspect = AppSettings.Instance.ScreenAspect;
        string animTrigger = OPEN_FRIDGE_WIDE;
        switch (aspect)
        {
            case AppSettings.ScreenAspects.Narrow:
                animTrigger = OPEN_FRIDGE_NARROW;
                break;
            case AppSettings.ScreenAspects.Wide:
                animTrigger = OPEN_FRIDGE_WIDE;
                break;
            case AppSettings.ScreenAspects.ExtraWide:
                animTrigger = OPEN_FRIDGE_ULTRA_WIDE;
                break;
            default:
                animTrigger = OPEN_FRIDGE_NARROW;
                break;
        }
        _animator.SetTrigger(animTrigger);
    }

    /// <summary>
    /// Casts a ray from the right middle of the viewport (1, 0.5) against feeding_plane and moves
    /// the right wall to the hit point; without a hit, the wall stays where it is.
    /// </summary>
    private void UpdateRightColliderPosition()
    {
        RaycastHit hit;

        var ray = Camera.main.ViewportPointToRay(new Vector3(1, 0.5f, 0));
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
        {
            _rightWall.position = hit.point;
        }
    }

    private void UpdateFridgeButtons()
    {
        _fridge.UpdateHints();
    }
    #endregion

    #region Emotine waiting

    /// <summary>
    /// Stops the loop but keeps the handle; StartWaitingEmotion stops it again, if still set,
    /// before it starts a new one.
    /// </summary>
    private void StopWaitingEmotion()
    {
        if (_timerToEmotion != null)
        {
            StopCoroutine(_timerToEmotion);
        }
    }

    /// <summary>
    /// At most one emotion loop runs at a time, because any earlier loop is stopped before the new
    /// one starts.
    /// </summary>
    private void StartWaitingEmotion(float startDelay, float loopDelay, WaitingType waitingType)
    {
        if (_timerToEmotion != null)
        {
            StopCoroutine(_timerToEmotion);
        }
        _timerToEmotion = StartCoroutine(WaitToEmotion(startDelay, loopDelay, waitingType));
    }

    /// <summary>
    /// Runs until it is stopped. Example: (3, 10, Hungry) calls Hungry at 3 s, 13 s, 23 s and so
    /// on. FollowDecline plays nothing, and FollowDislike falls to the default Hungry.
    /// </summary>
    private IEnumerator WaitToEmotion(float startDelay, float loopDelay, WaitingType waitingType)
    {
        yield return new WaitForSeconds(startDelay);
        while (true)
        {
            switch (waitingType)
            {
                case WaitingType.Hungry:
                    _pandaController.Hungry();
                    break;
                case WaitingType.FollowDecline:
                    break;
                case WaitingType.FollowMeal:
                    _pandaController.FollowMeal();
                    break;
                case WaitingType.FollowLikeMeal:
                    _pandaController.FollowLikeMeal();
                    break;
                default:
                    _pandaController.Hungry();
                    break;
            }
            yield return new WaitForSeconds(loopDelay);
        }
    }

    /// <summary>
    /// Maps each reaction to its panda animation; a value outside the enum plays Decline.
    /// </summary>
    private void ShowReaction(Reactions reaction)
    {
        switch (reaction)
        {
            case Reactions.Decline:
                _pandaController.Decline();
                break;
            case Reactions.StrongDislike:
                _pandaController.EatStrongDislike();
                break;
            case Reactions.Dislike:
                _pandaController.EatDislike();
                break;
            case Reactions.Like:
                _pandaController.EatLike();
                break;
            case Reactions.StrongLike:
                _pandaController.EatStrongLike();
                break;
            default:
                _pandaController.Decline();
                break;
        }
    }
    #endregion

    #region Download assets

    /// <summary>
    /// Builds the ids later passed to GetResourcesForMinigame: the content id of every unlocked
    /// food reward, plus tomato and carrot, which are always added.
    /// </summary>
    private void UpdateAvailableFoodList()
    {
        _availableObjects = new List<string>();
        foreach (FoodReward info in UnlockableRewards.Instance.GetUnlockedReward<FoodReward>())
        {
            AvailableObjects.Add(info.Content);
        }
        AvailableObjects.Add("fg_tomato");
        AvailableObjects.Add("fg_carrot");
    }

    #endregion
}
