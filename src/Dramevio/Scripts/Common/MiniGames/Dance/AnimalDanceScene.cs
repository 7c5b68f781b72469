/*
 * Runs the dancing mini-game. DidLoad takes the animal name from the navigation context and starts
 * LoadData, which shows the loading screen, loads scene data, creates the animal, and then starts
 * PlayGame. PlayGame runs rounds in which a button appears on a random side and must be tapped
 * before a timeout. Missed rounds are simply repeated until the required number of successful taps
 * is reached, then a final bonus-bar sequence runs and the exit button appears. The back button
 * goes to one of three scenes chosen by the context, and the music volume saved in Awake is
 * restored in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.Core;

public class AnimalDanceScene : MiniGameScene
{
    [Header("AnimalDanceScene fields")]
    [SerializeField]
    ParticlesSpawner _particlesSpawner = null;
    [SerializeField]
    GameObject _bonusBar = null;
    [SerializeField]
    float _leftPositionX = 0;
    [SerializeField]
    DancingAnimal _dancingAnimal = null;
    [SerializeField]
    Tappable _finalFadeTappable = null;
    [SerializeField]
    GameObject _exitButton = null;

    /// <summary>
    /// Number of successful taps needed to finish; missed rounds do not count toward it.
    /// </summary>
    [SerializeField]
    int _roundsCount = 15;
    [SerializeField]
    int _coinsCount = 20;
    /// <summary>
    /// Pause after the welcome animation and after each ordinary successful tap before the next
    /// button appears.
    /// </summary>
    [SerializeField]
    float _roundLenght = 10f;
    /// <summary>
    /// Seconds the player has to tap the button before the round counts as missed.
    /// </summary>
    [SerializeField]
    float _coinWeitingTime = 5f;
    [SerializeField]
    float _rightPositionX = 2f;

    int _successRounds = 0;

    /// <summary>
    /// _currentSide and _numberSameSides track the current run of equal sides so GetNextSide can
    /// cap it.
    /// </summary>
    bool _currentSide = true;
    byte _numberSameSides = 0;

    const string START_ROUND_KEY = "show";
    const string TAP_KEY = "tap";
    const string NOT_TAP_KEY = "not_tap";

    const string END_TAP_ANIMATION_BOOL = "tap_end";
    public const string DANCING_GAME_NAME = "dancing_game";
    public const string SceneName = "dance_floor";
    const byte SAME_SIDES_COUNT = 3;

    /// <summary>
    /// Expected in NavigationContext.Params; it chooses the animal through DanceReward.Content and
    /// the scene the back button returns to.
    /// </summary>
    public class DanceSceneContext
    {
        public enum SceneToLoadAfterComplete
        {
            LESSON_SELECT_SCENE,
            FUN_SELECTION_SCENE,
            MAP_SCENE
        }

        public Dramevio.PreSchool.DancingAnimalReward DanceReward;
        public SceneToLoadAfterComplete SceneToLoad;
        public string TopicID;
        public bool RewardIsNew;
    }

    DanceSceneContext _sceneContext;

    /// <summary>
    /// Captures the music volume before the game forces it to 1, so OnDestroy can put it back.
    /// </summary>
    protected override void Awake()
    {
        _startingMusicVolume = App.Instance.AudioManager.MusicChannel.Volume;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        LocalUIObjects.Instance.LeftButtonPanel.OnButtonBack += () => { OnBackButton(); };
    }

    public void OnDestroy()
    {
        App.Instance.AudioManager.MusicChannel.Stop();
        App.Instance.AudioManager.MusicChannel.Volume = _startingMusicVolume;
    }

    private float _startingMusicVolume = 1;

    
	public override void DidLoad(NavigationContext context)
    {
        base.DidLoad(context);
        // Only a DanceSceneContext in Params selects the animal; otherwise the available object
        // list keeps whatever it already held.
        if (context != null)
        {
            _sceneContext = context.Params as DanceSceneContext;

            if (_sceneContext != null)
            {
                UpdatePlayingAnimal(_sceneContext.DanceReward.Content);
            }
        }
        StartCoroutine(LoadData());
    }

    /// <summary>
    /// Navigates only when the base class accepts the back press, and returns the base result
    /// either way.
    /// </summary>
    public override bool OnBackButton()
    {
        if (base.OnBackButton())
        {
            if (_sceneContext.SceneToLoad == DanceSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE)
            {
                ReturnToFunSelectScene();
            }
            else if (_sceneContext.SceneToLoad == DanceSceneContext.SceneToLoadAfterComplete.LESSON_SELECT_SCENE)
            {
                ReturnToLessonSelectScene();
            }
            else if (_sceneContext.SceneToLoad == DanceSceneContext.SceneToLoadAfterComplete.MAP_SCENE)
            {
                ReturnToMapScene();
            }

            return true;
        }

        return false;
    }

    private void ReturnToMapScene()
    {
        var scene = "map";
        var context = new Dramevio.PreSchool.Map.MapScene.MapSceneContext();
        context.State = BaseLesson.ResultState.Complete;

        Dramevio.Core.NavigationService.Navigate(scene, context);
    }

    private void ReturnToFunSelectScene()
    {
        var scene = "fun_selection_scene";
        
        // This route passes the game's name string as navigation parameters instead of a context
        // object.
        Dramevio.Core.NavigationService.Navigate(scene, DANCING_GAME_NAME);
    }

    private void ReturnToLessonSelectScene()
    {
        var scene = "lesson_select_scene";

        var context = new LessonSelectScene.LessonSelectSceneContext();
        context.NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.REWARD_SCENE;
        context.TopicId = _sceneContext.TopicID;
        context.LessonId = _sceneContext.DanceReward.LessonId;
        // A newly earned reward returns as Complete; a reward that was only viewed again returns
        // as RewardLooked.
        context.State = _sceneContext.RewardIsNew ? LessonSelectScene.LessonSelectSceneContext.LevelResultState.Complete : LessonSelectScene.LessonSelectSceneContext.LevelResultState.RewardLooked;

        Dramevio.Core.NavigationService.Navigate(scene, context);
    }

    /// <summary>
    /// The sequence is: loading screen, scene data, one extra frame, background screenshot, UI
    /// camera switched to not clearing, animal creation, hide the loading screen, then the game
    /// starts.
    /// </summary>
    IEnumerator LoadData()
    {
        App.Instance.WindowManager.CurrentLoadingScreen.Show();

        yield return StartCoroutine(AppDataProvider.LoadScene(this));
        yield return null;

        LocalUIObjects.Instance.BluredBackground.MakeScreenshot(false);
        LocalUIObjects.Instance.UICamera.clearFlags = CameraClearFlags.Nothing;

        yield return InstantinateAnimal();

        App.Instance.WindowManager.CurrentLoadingScreen.Hide();
        StartCoroutine(PlayGame());
    }

    /// <summary>
    /// Runs only when IsNeedLoading is set. Every resource listed for this mini-game is created in
    /// turn and assigned to _dancingAnimal, so if several are listed the last one created is kept;
    /// each is reparented under the scene keeping its world position.
    /// </summary>
    IEnumerator InstantinateAnimal()
    {
        if (IsNeedLoading)
        {
            List<ResourceDescriptor> resources = ResourcesManifestManager.GetResourcesForMinigame("dancing_minigame", AvailableObjects);

            foreach (ResourceDescriptor res in resources)
            {
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CreateObject(res.key, (GameObject go) =>
                {
                    _dancingAnimal = go.GetComponent<DancingAnimal>();
                    _dancingAnimal.transform.SetParent(this.transform, true);
                }));
            }
        }
    }

    IEnumerator PlayGame()
    {
        // The dance music starts only from the callback that runs once the playlist has stopped,
        // and the volume is set to 1 for it.
        MusicPlaylistManager.StopPlaylist(() =>
        {
            App.Instance.AudioManager.MusicChannel.Volume = 1;
            App.Instance.AudioManager.MusicChannel.Play(_dancingAnimal.MusicForDance, true);
        });

        yield return _dancingAnimal.Welcome();
        yield return new WaitForSeconds(_roundLenght);

        // Each PlayRound call adds at most one success, so this loop runs until _successRounds
        // reaches _roundsCount.
        while (_successRounds < _roundsCount)
        {
            yield return StartCoroutine(PlayRound());
        }

        yield return _dancingAnimal.PlayFinalAnimalAnimation();
        _exitButton.SetActive(true);
    }

    IEnumerator PlayRound()
    {
        // A false side puts the button at _rightPositionX and mirrors it with x scale -1; true
        // uses _leftPositionX and scale 1.
        var newSide = GetNextSide();

        var btnTransform = _dancingAnimal.ButtonTransform;

        Vector3 curPos = btnTransform.localPosition;
        Vector3 curScale = btnTransform.localScale;

        btnTransform.localScale = new Vector3(newSide == false ? -1 : 1, curScale.y, curScale.z);
        btnTransform.localPosition = new Vector3(newSide == false ? _rightPositionX : _leftPositionX, curPos.y, curPos.z);

        yield return new WaitForSeconds(0.45f);

        _dancingAnimal.ButtonAnimator.SetTrigger(START_ROUND_KEY);
        UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/dancing_coin_apear");

        var waitTap = new WaitForTappableClick(_dancingAnimal.GetTappables(),true);
        var waitTime = new WaitTime(_coinWeitingTime);
        // WaitSome ends when either the tap or the timeout finishes; the tap is checked first, so
        // it wins if both are done.
        yield return new WaitSome(waitTime, waitTap);

        if (waitTap.IsDone)
        {
            _successRounds++;

            // With _roundsCount of 15, taps 1 to 14 play the ordinary reward and the 15th goes to
            // FinalAnimation.
            if (_successRounds != _roundsCount)
            {
                _dancingAnimal.PlayAnimalSimpleAnimation();
                _particlesSpawner.SpawnParticles(_dancingAnimal.ButtonTransform.position, _coinsCount, newSide == false);
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/dancing_coin_tap");

                yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(TAP_KEY, END_TAP_ANIMATION_BOOL);

                yield return new WaitForSeconds(_roundLenght);
            }
            else
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/dancing_final_dance");
                yield return FinalAnimation(newSide);
            }
        }
        else if (waitTime.IsDone)
        {
            yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(NOT_TAP_KEY, END_TAP_ANIMATION_BOOL);
        }
    }

    public IEnumerator FinalAnimation(bool newSide)
    {
        // The animal's combo dance is started but not awaited, so it plays alongside the button,
        // bar and fade steps that follow.
        StartCoroutine(_dancingAnimal.PlayFinalTap());
        _particlesSpawner.SpawnParticles(_dancingAnimal.ButtonTransform.position, _coinsCount, newSide == false);

        yield return _dancingAnimal.ButtonAnimator.SetTriggerAndWait(TAP_KEY, END_TAP_ANIMATION_BOOL);

        var barAnimator = _bonusBar.GetComponentInChildren<Animator>();
        var barBezier = _bonusBar.GetComponent<BezierCurveMove>();

        yield return barAnimator.SetTriggerAndWait("full_progres", "wait");
        yield return barBezier.StartMove();

        _finalFadeTappable.gameObject.SetActive(true);

        // Holds the final sequence until the fade tappable is clicked; it is hidden again right
        // after.
        yield return new WaitForTappableClick(new List<Tappable> { _finalFadeTappable }, true);
        UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/dancing_final_tap");

        _finalFadeTappable.gameObject.SetActive(false);

        yield return barAnimator.SetTriggerAndWait(TAP_KEY, "wait");
    }


    /// <summary>
    /// Random.Range with integer bounds 0 and 2 returns 0 or 1, so the comparison gives true for 1.
    /// A repeat of the current side increments the counter up to 3; a further repeat is flipped and
    /// the counter resets. After a side change the counter restarts at 0, so a run can reach four
    /// equal sides, and the fifth draw of that side becomes the other side.
    /// </summary>
    bool GetNextSide()
    {
        var newSide = UnityEngine.Random.Range(0, 2) > 0.5f;

        if (newSide != _currentSide)
        {
            _numberSameSides = 0;
        }
        else
        {
            if (_numberSameSides < SAME_SIDES_COUNT)
            {
                _numberSameSides++;
            }
            else
            {
                _numberSameSides = 0;
                newSide = !_currentSide;
            }
        }

        _currentSide = newSide;

        return newSide;
    }

    /// <summary>
    /// Instantiates the prefab, parents it under the scene, and reassigns every material's shader
    /// to the one Shader.Find returns for the same name; names that are not found are logged and
    /// left unchanged. Reading Renderer.materials gives per-renderer material instances. The
    /// coroutine finishes in its first step, and the callback receives the created object.
    /// </summary>
    IEnumerator CreateObject(string id, Action<GameObject> onCreted)
    {
        var prefab = UnitySingleton<Dramevio.Common.Resources.ResourceManager>.Instance.GetResourceValue<GameObject>(id);
        var go = UnityEngine.Object.Instantiate(prefab);

        if (go != null)
        {
            Debug.Log("instantinate " + go.name);
            go.transform.parent = transform;

            Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);

            foreach (var r in renderers)
            {
                foreach (var m in r.materials)
                {
                    var shaderName = m.shader.name;

                    var shader = Shader.Find(shaderName);

                    if (shader != null)
                    {
                        m.shader = shader;
                    }
                    else
                    {
                        Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + m.name);
                    }
                }
            }
        }

        if (onCreted != null)
        {
            onCreted(go);
        }

        yield break;
    }

    [Serializable]
    public struct LayerData
    {
        public string LayaerName;
        public float AnimationDuration;
    }

    /// <summary>
    /// Replaces the available object list with only this animal, which InstantinateAnimal later
    /// uses to filter the mini-game resources.
    /// </summary>
    void UpdatePlayingAnimal(string animalName)
    {
        _availableObjects = new List<string>();
        _availableObjects.Add(animalName);
    }
}
