/*
 * Runs a snail mini game in which the child taps the snail that matches a spoken word or phrase.
 * Execute creates two custom audio channels with their own mixers before the base lesson starts.
 * PrepareObjects instantiates the intro TV and the snail controller prefab and points the camera
 * and touch picking at the mini_game layer. MainCoroutine plays the intro, spawns a limited set of
 * snails, and then repeatedly picks a random undone object, solves it through SolveObject, and
 * rebuilds the visible set. Finish and LocalClear undo the channels, the looping ambience, the
 * hint coroutine and the instantiated objects.
 */
using System;
using System.Collections;
using Dramevio.Core.Audio;
using Dramevio.Utils.Select;
using UnityEngine;
using UnityEngine.Audio;

namespace Dramevio.PreSchool
{
    public class LessonSnails : LessonMiniGame
    {
        private SnailsController _controller;
        /// <summary>
        /// Points for a successful tap, indexed by the number of earlier attempts on that object:
        /// first try 10, second 8, third 3.
        /// </summary>
        private static readonly int[] HowManyPointsForSuccessFromNthAttempt = {10, 8, 3};
        private Coroutine _animCoroutine;
        private AudioClip _envirnmentSound;
        private IntroTv _introAnimation;

        private const int MAX_SMALL_SNAILS = 6;
        private const string BIG_SNAIL_MIXER_PATH = "Sounds/mixers/big_snail_mixer";
        private const string SMAL_SNAIL_LMIXER_PATH = "Sounds/mixers/small_snail_mixer";
        private const string MINIGAME_PREFAB_PATH = "MiniGames/snails_root";
        private const string MINIGAME_INTRO_PREFAB_PATH = "MiniGames/intro_tv";

        public const string AUDIO_CHANNEL_BIG = "big_snails_mini_games";
        public const string AUDIO_CHANNEL_SMALL = "small_snails_mini_games";
        private const string SOUND_ENVIRNMENT = "sfx/snails_env";
        private const string NEW_ROUND_SOUND = "sfx/snails_new_round";

        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words: return "game_snails";
                    case LessonContentType.Phrases: return "game_snails_cm";
                    // Only words and phrases have an interaction mode; any other content type
                    // throws.
                    default: throw new NotImplementedException("int mode not implemented");
                }
            }
        }

        /// <summary>
        /// Yields nothing, so no intro phrase plays at lesson start; MainCoroutine plays
        /// _introPhrase after the snail intro animation instead.
        /// </summary>
        protected override IEnumerator PlayIntroPhrase()
        {
            //intro will be playing later
            yield break;
        }

        public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
        {
            //init audio
            var audio = App.Instance.AudioManager;
            // Finish removes both channels by these same names.
            var bigCustomChannel = audio.CreateCustomChannel(AUDIO_CHANNEL_BIG);
            var smallCustomChannel = audio.CreateCustomChannel(AUDIO_CHANNEL_SMALL);
            AudioMixer bigMixer = Resources.Load<AudioMixer>(BIG_SNAIL_MIXER_PATH);
            AudioMixer smallMixer = Resources.Load<AudioMixer>(SMAL_SNAIL_LMIXER_PATH);
            // Each channel is routed to the Master group of its loaded mixer, so big and small
            // snail sounds can be mixed separately.
            bigCustomChannel.SetMixer(bigMixer, "Master");
            smallCustomChannel.SetMixer(smallMixer, "Master");

            base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();
            //instantiate animaiton tv
            GameObject animationPref = Resources.Load<GameObject>(MINIGAME_INTRO_PREFAB_PATH);
            GameObject animationObj = GameObject.Instantiate(animationPref);
            _introAnimation = animationObj.GetComponent<IntroTv>();

            //instantiate controller game object
            GameObject lessonPref = Resources.Load<GameObject>(MINIGAME_PREFAB_PATH);
            GameObject lessonObj = GameObject.Instantiate(lessonPref);
            _controller = lessonObj.GetComponentInChildren<SnailsController>();
            // Runs after base.PrepareObjects, and hands the lesson's instantiated objects to the
            // controller as snails.
            _controller.AssignSnails(_instantiatedObjects);
            
            //cache camera
            var cam = lessonObj.GetComponentInChildren<Camera>(true);
            // The MainCamera tag lets tag-based camera lookups find the mini game camera.
            cam.tag = "MainCamera";
            // The mask has only the mini_game layer bit set, so the camera renders and EasyTouch
            // picks 3D objects on that layer alone. If the layer is missing, NameToLayer returns
            // -1, and C# masks the shift count so that 1 << -1 becomes bit 31.
            var mask = 1 << LayerMask.NameToLayer("mini_game");
            cam.cullingMask = mask;
            _eCam = new ECamera(cam, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = mask;
            
            // Kept inactive until the intro callback activates it, so the snails appear on cue
            // with the ambience.
            _controller.gameObject.SetActive(false);

        }

        protected override IEnumerator MainCoroutine()
        {
            yield return null;
            //intro
            yield return _introAnimation.WaitIntro(() =>
            {
                //callback for sound start with delay
                _envirnmentSound = App.Instance.SoundPlayer.PlaySound(SOUND_ENVIRNMENT, true);
                _controller.gameObject.SetActive(true);
            });
            
            // Camera setup is awaited only after the controller has been activated in the intro
            // callback.
            yield return _controller.WaitCameraSetup();

            //update undone && spawn
            System.Collections.Generic.List<InteractiveObject> undoneList = null;
            System.Collections.Generic.List<InteractiveObject> additioanllist = null;
            // Only the objects left in undoneList are spawned; the overflow in additioanllist is
            // held back.
            UpdateUndoneList(ref undoneList, ref additioanllist);
            _controller.SpawnSnails(undoneList);

            //do some animations
            yield return _controller.PlayIndtroWithDelay();

            //narration
            if (!string.IsNullOrEmpty(_introPhrase))
                yield return new WaitFoxSay(_introPhrase);


            // Each pass solves one randomly chosen visible object, then shakes the small snails
            // and rebuilds both lists from UnDoneObjects.
            while (!IsComplete())
            {
                //select random unmade
                InteractiveObject selectedObject = SelectUtils.Select(undoneList, SelectUtils.Policy.Random);
                yield return SolveObject(selectedObject);
                if (IsComplete())
                    break;

                //got next one
                InteractiveObject additioanlobject = null;
                // When overflow objects remain, the solved object is swapped for the first
                // held-back one, and that newcomer is passed to ShakeSmallSnails; otherwise
                // ShakeSmallSnails receives null.
                if (additioanllist.Count > 0)
                {
                    undoneList.Remove(selectedObject);
                    additioanlobject = additioanllist[0];
                    undoneList.Add(additioanlobject);
                    additioanllist.Remove(additioanlobject);
                }

                yield return _controller.ShakeSmallSnails(additioanlobject);

                //recalculate undone list
                UpdateUndoneList(ref undoneList, ref additioanllist);
            }

            //anit animation hide
            yield return _controller.HideOutAnimation();
        }

        /// <summary>
        /// Caps the visible list at MAX_SMALL_SNAILS. Example with 8 undone objects: GetRange(5, 2)
        /// moves indices 5 and 6 into the overflow list, and RemoveRange(5, 2) leaves indices 0–4
        /// plus index 7, so six remain visible. With 6 or fewer, nothing is held back.
        /// </summary>
        void UpdateUndoneList(ref System.Collections.Generic.List<InteractiveObject> undoneList, ref System.Collections.Generic.List<InteractiveObject> additioanllist)
        {
            undoneList = new System.Collections.Generic.List<InteractiveObject>(UnDoneObjects);
            additioanllist = new System.Collections.Generic.List<InteractiveObject>();

            if (undoneList.Count > MAX_SMALL_SNAILS)
            {
                additioanllist = undoneList.GetRange(MAX_SMALL_SNAILS - 1, undoneList.Count - MAX_SMALL_SNAILS);
                undoneList.RemoveRange(MAX_SMALL_SNAILS - 1, undoneList.Count - MAX_SMALL_SNAILS);
            }
        }

        public IEnumerator SolveObject(InteractiveObject selectedObject)
        {
            // The task is set and announced before any input is accepted.
            _controller.SetNewTask(selectedObject);
            yield return _controller.ShowBalloonAndSay();

            while (true)
            {
                // The hint blinker runs only while input is awaited and is stopped as soon as the
                // controller returns.
                _animCoroutine = StartCoroutine(AnimationCoroutine());
                yield return _controller.WaitUserInput();
                StopCoroutine(_animCoroutine);

                //wait click on snail
                //check it in balloon
                //play response
                SnailsController.TryResult tryResult = _controller.GetTryIfWas();
                // When no snail tap is registered, nothing is scored and the loop waits for input
                // again.
                if (tryResult.WasTry == true)
                {
                    bool success = tryResult.Result;
                    // The index is the attempt count before the increment below, so a success on
                    // the second try gives 8 points.
                    int points = success ? HowManyPointsForSuccessFromNthAttempt[(int)selectedObject.Attepts] : 0;
                    int stars = BaseLesson.PointsToStars(points, 1, MaxPointsPerWord);

                    //save vars
                    selectedObject.Success |= success;
                    SetSuccessOnWord(selectedObject.WordID, GetSuccessOnWord(selectedObject.WordID) || success);
                    selectedObject.Attepts++;

                    // use stars&point here for tries but save star&points for done
                    selectedObject.BestPoints = points;
                    selectedObject.BestStars = stars;
                    // Attempts are logged as a binary score of 100 or 0.
                    DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(success ? 100 : 0, CutoffScores, ASRDifficulty);
                    _attemptData.Add(new AttemptData(selectedObject.WordID, selectedObject.ASRGrammar, success ? 100 : 0, asrRes, 0, success));

                    //play sounds done witin controller
                    if (success)
                    {
                        StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, tryResult.Position, points, 0, true));
                        print(selectedObject.Title + "is done");
                        float delay = 0.3f;
                        // The done behaviour is started as a separate coroutine after 0.3 s, so
                        // SolveObject returns without waiting for it.
                        StartCoroutine(ApplyDoneObjectBhv(selectedObject, delay, true, false));
                        yield break;
                    }

                    //fail
                    //wait for it to done speach then do done
                    if (selectedObject.IsDone)
                    {
                        float delay = 0.3f;
                        yield return ApplyDoneObjectBhv(selectedObject, delay, true, false);
                        break;
                    }
                }
            }
        }

        public override void Finish()
        {
            //audio custom channels
            App.Instance.AudioManager.RemoveCustomChannel(AUDIO_CHANNEL_BIG);
            App.Instance.AudioManager.RemoveCustomChannel(AUDIO_CHANNEL_SMALL);
            // Unity's bool conversion is false for a null or destroyed clip, so the ambience is
            // stopped only if the intro callback actually started it.
            if (_envirnmentSound)
                App.Instance.SoundPlayer.StopSound(_envirnmentSound);
            base.Finish();
        }

        private IEnumerator AnimationCoroutine()
        {
            // Runs until stopped externally, blinking a hint after every idle interval the
            // controller reports.
            while (true)
            {
                yield return new WaitForSeconds(_controller.GetIdleHintTime()); //press me
                _controller.HintBlink();
            }
        }

        protected override void LocalClear()
        {
            if (_introAnimation != null)
                Destroy(_introAnimation.gameObject);
            // Stops a hint blinker that may still be running when the lesson is cleared mid-task.
            if (_animCoroutine != null)
            {
                StopCoroutine(_animCoroutine);
                _animCoroutine = null;
            }
            base.LocalClear();
            Destroy(_controller.gameObject);
        }
    }
}
