/*
 * Runs a tap-and-repeat speech lesson. Each round blinks the undone objects and waits for a tap,
 * with an idle hint timer running and extra props playing idle actions. The tapped object then
 * gets an optional camera zoom, a fox speech balloon with its title and a Mic widget, plays its
 * word sound and runs speech recognition. A recognition marked Cancelled reruns the whole solve
 * for the same object. Otherwise, unless the microphone reported a record error, the result is
 * applied and StandartObjectFinished plays success or fail feedback. Mic, bubble, camera waiter
 * and restore coroutine live in fields so a reset can tear them down, and foxInSceneOnStartup
 * decides whether the fox is moved back.
 */
using Preschool.Zoomer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace Dramevio.PreSchool
{
    public class LessonAnimatedTapRepeat : BaseLesson
    {
        [SerializeField]
        [PhoxPhraseSelector]
        private string _beforSpeachRecognitionPhraseString;

        private AdditionalAnimatedObject[] _additionalAnimatedObjects;

        [SerializeField]
        private string _startTutorialPhraseString;

        [SerializeField]
        private MicPosition _micPosition;

        private Zoomer _zoomer;

        private UBubble _bubble = null;
        private Mic _mic = null;
        private UnityEngine.Coroutine cameraMoveCoroutine;
        private WaitCameraZoomOnObject _cameraWaiter;
        private InteractiveObject _currentObject;

        private WaitAudioRecognition _recognitionWaiter;
        private WaitForObjectClick _currentClickWaiter;

        private bool foxInSceneOnStartup;

        public LessonAnimatedTapRepeat()
        {
        }

        /// <summary>
        /// Set from the last recognition's MicrophoneRecordError and cleared on reset.
        /// </summary>
        public bool MicRecordCanceled { get; private set; }
        public WaitForObjectClick CurrentClickWaiter { get { return _currentClickWaiter; } }
        /// <summary>
        /// BottomCenter re-anchors the mic widget to the bottom edge, while ScreenCenter leaves the
        /// widget's own layout untouched.
        /// </summary>
        public enum MicPosition
        {
            ScreenCenter,
            BottomCenter
        }

        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "word_object_click";

                    case LessonContentType.Phrases:
                        return "pre_cm_sentence_repeat";

                    default:
                        throw new System.ArgumentException();
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            _additionalAnimatedObjects = FindObjectsOfType<AdditionalAnimatedObject>();
        }

        public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams,
            Action<LessonResult> onComplete, bool wasCompleteBefore)
        {
            base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
            // Read after base.Execute: true when the fox started outside the zoom, so a reset
            // returns it to the scene only in that case.
            foxInSceneOnStartup = !FoxController.Instance.IsFoxInZoom;
        }

        protected override IEnumerator MainCoroutine()
        {
            LessonVisualUtils.StartAnimationGroup(_animationGroup, _objects);

            while (!IsComplete())
            {
                // Only objects that are not yet done are blinked, and the blink is redone every
                // round as objects get solved.
                BlinkOnUndoneObjects();

                yield return ApplyObjectStates(_objects);

                _currentClickWaiter = new WaitForObjectClick(UnDoneObjects, true);
                // The hint timer starts once the click waiter exists and is stopped as soon as a
                // tap arrives, so a hint can only point at an undone object.
                StartIdleHintTimer();

                PlayRandomActionOnAdditionalObjects(value: true);
                yield return _currentClickWaiter;
                PlayRandomActionOnAdditionalObjects(value: false);

                StopAndCancelIdleHint();

                _currentObject = _currentClickWaiter.Current;

                SetAllObjectToNoneState();

                // Each pass assigns _recognitionWaiter before the condition is read. A cancelled
                // recognition repeats the zoom, balloon, mic and word sound for the same object
                // without another tap.
                do
                {
                    yield return SolveObjectBigMicNoBaloon(_currentObject);
                }
                while (_recognitionWaiter.Cancelled);
            }
        }

        private void PlayRandomActionOnAdditionalObjects(bool value)
        {
            foreach (var obj in _additionalAnimatedObjects)
                obj.IdleActionsActive = value;
        }

        private void BlinkOnUndoneObjects()
        {
            List<ObjectEffectController> controllers = new List<ObjectEffectController>();

            foreach (var o in _objects)
            {
                if (!o.IsDone)
                    controllers.Add(o.EffectController);
            }

            ObjectEffectController.Blink(controllers, 3, null, 0.8f, 0.3f);
        }

        private IEnumerator SolveObjectBigMicNoBaloon(InteractiveObject obj)
        {
            // Reset on every pass so a waiter from an earlier object or pass is never restored for
            // this one.
            _cameraWaiter = null;
            bool zoomCamera = obj.GameObject.GetComponent<CameraZoomParams>() != null;
            if (zoomCamera)
            {
                _cameraWaiter = new WaitCameraZoomOnObject(obj, Camera.main);
                yield return _cameraWaiter;
            }

            yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, null);

            _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
            // For BottomCenter, both anchors keep their x but get y 0, and the pivot moves to the
            // bottom middle. With a zero anchored position, anchors of (0.5, 0.5) become (0.5, 0),
            // placing the mic flush with the screen bottom.
            if (_micPosition == MicPosition.BottomCenter)
            {
                RectTransform rectTransform = _mic.GetComponent<RectTransform>();
                Vector2 place = rectTransform.anchorMin;
                place.y = 0f;
                rectTransform.anchorMin = place;

                place = rectTransform.anchorMax;
                place.y = 0f;
                rectTransform.anchorMax = place;

                rectTransform.pivot = new Vector2(0.5f, 0.0f);
                rectTransform.anchoredPosition = Vector2.zero;
            }

            // Recognition is created only after this word sound has finished playing.
            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

            _recognitionWaiter = new WaitAudioRecognition(_mic, obj.ASRGrammar, true);

            yield return _recognitionWaiter;

            yield return FoxController.Instance.HideSpeechBalloon();

            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            // On a record error no result is applied, so the object stays undone and can be tapped
            // again in a later round.
            if (_recognitionWaiter.MicrophoneRecordError)
            {
                Destroy(_mic.gameObject);
                if (_cameraWaiter != null)
                {
                    cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                }
            }
            else
            {
                int time = _recognitionWaiter.RecordingTime;
                // The out values are ignored here, because StandartObjectFinished reads the stored
                // success, stars and points for the word instead.
                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out bool success, out int points, out int stars, _recognitionWaiter.RecognizedFileURL);

                Destroy(_mic.gameObject);
                yield return StandartObjectFinished(obj);
            }
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            MicRecordCanceled = false;

            if (_bubble != null)
            {
                _bubble.DestroyMic();
                Destroy(_bubble.gameObject);
                _bubble = null;
            }

            if (_mic != null)
            {
                Destroy(_mic.gameObject);
                _mic = null;
            }

            if (_cameraWaiter != null)
            {
                if (cameraMoveCoroutine != null)
                {
                    StopCoroutine(cameraMoveCoroutine);
                }
                _cameraWaiter.ResetCameraImmediately();
            }

            // The fox is moved back only if it began in the scene and is currently in the zoom.
            if (foxInSceneOnStartup && FoxController.Instance.IsFoxInZoom)
            {
                FoxController.Instance.MoveToScene();
            }

            foreach (var obj in _additionalAnimatedObjects)
                obj.ResetObject();

            // Stopping the timeline and toggling the GameObject off and on returns each object to
            // its start state through OnDisable and OnEnable.
            foreach (var obj in _objects)
            {
                var pd = obj.GameObject.GetComponent<PlayableDirector>();
                pd.Stop();

                obj.GameObject.SetActive(false);
                obj.GameObject.SetActive(true);
            }

            StopAndCancelIdleHint();
        }

        /// <summary>
        /// Корутина, запускаемая по окончании прохождения "обычного" объекта
        /// </summary>
        private IEnumerator StandartObjectFinished(InteractiveObject obj)
        {
            // Uses the values recorded by ApplyRecognitionResultToObject rather than those of the
            // last attempt alone.
            bool success = GetSuccessOnWord(obj.WordID);
            int stars = obj.BestStars;
            int points = obj.BestPoints;

            string phrase = success ? "Success" : "Fail";

            // An object that is not done gets only a fail sound, frown particles and a fox phrase,
            // with no done behaviour, so the loop offers it again.
            if (obj.IsDone)
            {
                float delay = 0f;

                ParticleEffectStates state = success
                    ? ParticleEffectStates.success
                    : ParticleEffectStates.fail;

                // Effect
                if (success)
                {
                    LessonSoundHelper.PlayObjectSuccessSound(obj);

                    var pd = obj.GameObject.GetComponent<PlayableDirector>();
                    pd.Play();
                    yield return new WaitForSeconds((float)pd.duration);

                    if (_cameraWaiter != null)
                    {
                        cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                    }

                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.ParticlesPivotPoint,
                        points, 0, useSoundOnStar: true));

                    obj.EffectController.SetEffectStateWithDelay(state, delay);

                    yield return new WaitForSeconds(1f);
                    obj.InvokeAfterAction();

                    StartCoroutine(ApplyDoneObjectBhv(obj, delay, success, playReactionSound: true));

                    // PHRASE
                    FoxController.Instance.SayStateDependentPhrase(phrase, null);
                }
                else // fail
                {
                    // On failure the fox phrase waiter is created first but yielded last, after
                    // the one-second pause, the camera restore and the done behaviour.
                    obj.EffectController.SetEffectStateWithDelay(state, delay);

                    var foxSay = WaitFoxSay.CreateStateDependent(phrase);
                    obj.InvokeAfterAction();

                    LessonSoundHelper.PlayObjectFailSound();
                    yield return new WaitTime(1f);

                    if (_cameraWaiter != null)
                    {
                        cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                    }
                    yield return ApplyDoneObjectBhv(obj, 0.4f, success, playReactionSound: true);
                    yield return foxSay;
                }
            }
            else
            {
                var foxSay = WaitFoxSay.CreateStateDependent(phrase);

                LessonSoundHelper.PlayObjectFailSound();
                App.Instance.ParticlesManager.SpawnParticles("pickup_frown2", obj.EffectController.ParticlesPivotPoint, default(Vector3));
                yield return new WaitTime(1f);
                if (_cameraWaiter != null)
                {
                    cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                }
                yield return foxSay;
            }
        }

        #region Count Under
        protected override void ShowIdleHint()
        {
            base.ShowIdleHint();

            // No tap hint appears while a tutorial is active, and the hint targets the first
            // undone object.
            if (!_tutorialActive)
                CreateTapHint(UnDoneObjects.First());
        }

        protected override void HideIdleHint()
        {
            base.HideIdleHint();

            if (_hint != null)
                DestroyTapHint();
        }

        protected override void ApplyHintPosition(InteractiveObject obj)
        {
            // The particle pivot is projected from world to canvas space through the main camera,
            // then shifted by the tutorial pointer offset.
            RectTransform rectTransform = _hint.transform as RectTransform;
            Vector3 pos = obj.EffectController.ParticlesPivotPoint;
            Vector2 canvasPos = Dramevio.Core.Scene.Instance.Canvas.WorldToCanvas(pos, Camera.main);
            rectTransform.anchoredPosition = canvasPos + _tutorialPointerCanvasSpaceOffset;
        }
        #endregion
    }
}
