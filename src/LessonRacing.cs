/*
 * Runs the racing mini-game. It loads the race and colour-choice prefabs and lets the child pick a
 * car colour. It then keeps picking a random unfinished word, drives the race to a question, and
 * records and scores the child's speech in a zoomer. The player car then jumps based on the latest
 * attempt's recognition result. Once IsComplete reports true, it drives to the finish and waits.
 * PrepareObjects must run before MainCoroutine so _controller and _colorChoice exist, and
 * LocalClear destroys what was created.
 */
using Dramevio.Utils.Select;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class LessonRacing : LessonMiniGame
    {
        /// <summary>
        /// Set after each recognition that was not cancelled to whether the microphone recording
        /// failed, so it reflects only the most recent such word.
        /// </summary>
        public bool MicRecordCanceled
        {
            get;
            private set;
        }

        /// <summary>
        /// Seconds waited after each jump before the next word is chosen.
        /// </summary>
        [SerializeField]
        private float _delayAfterJump = 4f;
        /// <summary>
        /// Seconds the player car is shown alone before the colour cars appear.
        /// </summary>
        [SerializeField]
        private float _playersShowTime = 2f;
        /// <summary>
        /// Seconds waited after the AI cars appear, before the race starts.
        /// </summary>
        [SerializeField]
        private float _AIShowTime = 2f;
        /// <summary>
        /// Seconds the colour cars animate in before the start button is shown.
        /// </summary>
        [SerializeField]
        private float _colorsShowTime = 2f;
        /// <summary>
        /// Seconds held after GoToFinish before MainCoroutine ends.
        /// </summary>
        [SerializeField]
        private float _finalDelay = 10f;

        RacingController _controller;
        RacingColorChoice _colorChoice;

        /// <summary>
        /// Zoomer showing the current word's copy; it is created when missing and destroyed once
        /// recognition ends, so each word normally gets a fresh one.
        /// </summary>
        global::Preschool.Zoomer.Zoomer _zoomer;
        /// <summary>
        /// Most recent recognition wait, kept in a field so the retry loop and CancelAudioRecord
        /// can see its Cancelled state.
        /// </summary>
        WaitAudioRecognition _recognitionWaiter;

        const string MINIGAME_PREFAB_PATH = "MiniGames/racing_root";
        const string COLOR_CHOICE_PREFAB_PATH = "MiniGames/racing_color_choice";

        public override string IntMode
        {
            get
            {
                return "Racing";
            }
        }

        /// <summary>
        /// No intro phrase is played in this mode; the coroutine ends at once.
        /// </summary>
        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            // Instantiates the race root from Resources and takes its RacingController; the
            // colour-choice prefab becomes a separate root object handled the same way.
            var obj = Resources.Load<GameObject>(MINIGAME_PREFAB_PATH);
            var inst = Instantiate<GameObject>(obj);
            _controller = inst.GetComponentInChildren<RacingController>();


            var chObj = Resources.Load<GameObject>(COLOR_CHOICE_PREFAB_PATH);
            var chInst = Instantiate<GameObject>(chObj);
            _colorChoice = chInst.GetComponentInChildren<RacingColorChoice>();

            // includeInactive lets the camera be found even if disabled; it is limited to the
            // single-bit mini_game layer mask so only mini-game objects render and can be picked.
            var camera = inst.GetComponentInChildren<Camera>(true);

            int pickingMask = 1 << LayerMask.NameToLayer("mini_game");
            camera.cullingMask = pickingMask;

            // Registers the camera with EasyTouch and limits 3D picking to the same layer, so taps
            // reach Tappable objects in the mini-game.
            _eCam = new ECamera(camera, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = pickingMask;

        }

        protected override IEnumerator MainCoroutine()
        {
            // Colour choice must finish first because it sets the player car's materials; the
            // chooser is destroyed afterwards since nothing else uses it.
            yield return ColorChoice();

            _controller.StartRace();

            if (_colorChoice != null)
            {
                Destroy(_colorChoice.gameObject);
                _colorChoice = null;
            }

            // The loop ends only when IsComplete reports true, and each pass picks one word at
            // random from UnDoneObjects.
            while (!IsComplete())
            {
                InteractiveObject selectedObject = SelectUtils.Select(UnDoneObjects.ToList(), SelectUtils.Policy.Random);
                
                yield return PlayWithWord(selectedObject);

            }

            yield return _controller.GoToFinish();

            yield return new WaitForSeconds(_finalDelay);
        }

        private IEnumerator ColorChoice()
        {
            _controller.ShowPlayerCar();
            yield return new WaitForSeconds( _playersShowTime );

            _colorChoice.ShowCars();
            yield return new WaitForSeconds(_colorsShowTime);
            _colorChoice.ShowStartButton();

            // Before this subscription PickMaterial has no listener, so earlier car taps only
            // toggle selection visuals and do not unlock the start button.
            _colorChoice.PickMaterial += _controller.SetPlayersCarMaterial;

            // Blocks until the start button is tapped, then unsubscribes so later car taps no
            // longer change the player car.
            yield return new WaitForTappableClick(new List<Tappable>() { _colorChoice.Tappable}, true);
            _colorChoice.PickMaterial -= _controller.SetPlayersCarMaterial;

            _colorChoice.HideCars();
            _colorChoice.HideStartButton();

            _controller.ShowAICars();
            yield return new WaitForSeconds(_AIShowTime);
        }

        private IEnumerator PlayWithWord(InteractiveObject selectedObject)
        {
            yield return _controller.GoToQuestion(selectedObject);

            yield return SolveObjectZoomer(selectedObject);

            // FindLast takes the newest attempt for this word ID, so a retried word jumps with its
            // latest ASR result.
            yield return _controller.Jump(_attemptData.FindLast(x => x.WordId == selectedObject.WordID).AsrResult, CutoffScores, ASRDifficulty);


            yield return new WaitForSeconds(_delayAfterJump);
        }

        private IEnumerator SolveObjectZoomer(InteractiveObject selectedObject)
        {
            // Finds the lesson's instance by WordID and clones it for the zoomer; SetActive(true)
            // ensures the clone shows even if the source is inactive.
            InteractiveObject obj = _instantiatedObjects.Find(item => (item.WordID == selectedObject.WordID));
            GameObject objCopy = UnityEngine.Object.Instantiate(obj.GameObject);


            objCopy.SetActive(true);
            // A zoomer left from an earlier word is reused; otherwise one is built around this
            // copy.
            if (_zoomer == null)
            {
                _zoomer = CreateZoomer(objCopy);
            }


            // The word is played before recording begins.
            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);


            // Repeats while the attempt was cancelled: on each retry the mic is hidden, the word
            // replayed and the mic shown before a new recognition wait starts.
            do
            {
                if (_recognitionWaiter != null && _recognitionWaiter.Cancelled)
                {
                    _zoomer.HideMic();
                    yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
                    _zoomer.ShowMic();
                }
                _recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(), obj.ASRGrammar, true);

                yield return _recognitionWaiter;
                    
            }
            while (_recognitionWaiter.Cancelled);

            if (_recognitionWaiter.Cancelled)
            {
                yield break;
            }
            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            // On a microphone error the zoomer is removed and the word is not scored.
            if (_recognitionWaiter.MicrophoneRecordError)
            {
                Destroy(_zoomer.gameObject);
                _zoomer = null;
            }
            else
            {
                // Scores the recognition, stores stars and points for the word, removes the
                // zoomer, then plays the finish feedback.
                int time = _recognitionWaiter.RecordingTime;
                
                bool success;
                int points;
                int stars;
                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);
                SetScoreOnWord(obj.WordID, stars, points);
                
                Destroy(_zoomer.gameObject);
                _zoomer = null;

                yield return StandartObjectFinished(obj);
            }
        }

        private IEnumerator StandartObjectFinished(InteractiveObject obj)
        {
            // Success is read from the score stored by SetScoreOnWord, not from the out value of
            // ApplyRecognitionResultToObject.
            bool success = GetSuccessOnWord(obj.WordID);

            if (obj.IsDone)
            {
                float delay = 0f;
                // On success the sound, score animation and done behaviour start in parallel and
                // this coroutine returns at once; on failure it waits for the done behaviour,
                // passing 0.4 rather than 0 as its delay.
                if (success)
                {
                    LessonSoundHelper.PlayObjectSuccessSound(obj);

                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestPoints,
                        new Vector3(0f, 3f, 0f), obj.BestPoints, 0, true));

                    StartCoroutine(ApplyDoneObjectBhv(obj, delay, success, true));
                      
                }
                else
                {
                    LessonSoundHelper.PlayObjectFailSound();
                    yield return ApplyDoneObjectBhv(obj, 0.4f, success, true);

                }
            }
            else
            {
                // A word that is not done only gets a fail sound and frown particles.
                LessonSoundHelper.PlayObjectFailSound();
                LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
            }
        }

        /// <summary>
        /// Clears the shared current recognition and cancels this lesson's waiter;
        /// _recognitionWaiter must already exist.
        /// </summary>
        void CancelAudioRecord()
        {
            WaitAudioRecognition.ClearCurrentRecognition();
            _recognitionWaiter.Cancel();
        }

        global::Preschool.Zoomer.Zoomer CreateZoomer(GameObject obj)
        {
            global::Preschool.Zoomer.Zoomer result = global::Preschool.Zoomer.Zoomer.CreateInstance();

            // Disables any Animator named centre_pivot in the copy before it is placed in the
            // zoomer.
            Animator[] anim = obj.GetComponentsInChildren<Animator>();
            foreach (Animator animator in anim)
            {
                if (animator.name == "centre_pivot")
                {
                    print("outline hide");
                    animator.enabled = false;
                }
            }

            SetZoomerContents(result, obj);

            result.SetContentAnimatorActive(true);

            return result;

        }

        void SetZoomerContents(global::Preschool.Zoomer.Zoomer zoomer, GameObject contents)
        {
            // If the contents hold Billboard components, a clone without them is given to the
            // zoomer and then destroyed; otherwise the contents are given as they are.
            Billboard[] billboards = contents.GetComponentsInChildren<Billboard>();
            if (billboards.Length > 0)
            {
                GameObject clone = Instantiate(contents);

                Billboard[] cloneBillboards = clone.GetComponentsInChildren<Billboard>();
                foreach (Billboard billboard in cloneBillboards)
                {
                    // DestroyImmediate removes the components before SetContents reads the clone,
                    // which a deferred Destroy would not.
                    DestroyImmediate(billboard);
                }
                zoomer.SetContents(clone, true);

                Destroy(clone);
                
            }
            else
            {
                zoomer.SetContents(contents, true);
            }
        }

        /// <summary>
        /// Destroys each object this mode created and nulls its field, so a second call finds
        /// nothing to destroy.
        /// </summary>
        protected override void LocalClear()
        {
            base.LocalClear();

            if (_controller != null)
            {
                Destroy(_controller.gameObject);
                _controller = null;
            }

            if (_colorChoice != null)
            {
                Destroy(_colorChoice.gameObject);
                _colorChoice = null;
            }

            if (_zoomer != null)
            {
                // The zoomer is told to show nothing before its object is destroyed.
                _zoomer.ShowNothing();
                Destroy(_zoomer.gameObject);
                _zoomer = null;
                
            }
        }

    }
}
