/*
 * Runs a "show me" lesson. After an optional tutorial, each loop picks an unfinished object by the
 * selection policy and SolveObject asks the child to tap it. SolveObject has the fox name the
 * target and highlights the active objects. It turns on idle actions of every
 * AdditionalAnimatedObject only while it waits for the click, then scores the click. A correct
 * pick may zoom the camera, plays the object's PlayableDirector, shows result effects and marks
 * the object done. A wrong pick plays fail feedback and can name the object actually tapped.
 * ResetLessonStateAndElements undoes camera moves, resets the extra animators and rewinds every
 * object's timeline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Utils.Select;
using UnityEngine;
using UnityEngine.Playables;
using DorneRen;

namespace Dramevio.PreSchool
{
    public class LessonAnimatedShowMe : BaseLesson
    {
        [Header("Show me options")]
        [SerializeField]
        private SelectUtils.Policy _selectionPolicy = SelectUtils.Policy.Random;
        [SerializeField]
        private bool _sayShowMe = true;

        /// <summary>
        /// Points for a correct pick, indexed by the attempt count before it is incremented: 10 on
        /// the first try, 8 on the second, 3 on the third.
        /// </summary>
        private static readonly int[] HowManyPointsForSuccessFromNthAttempt = new[] { 10, 8, 3 };
        private AdditionalAnimatedObject[] _additionalAnimatedObjects;
        private WaitCameraZoomOnObject _cameraWaiter;

        /// <summary>
        /// Maps the content type to the interaction mode string; any type other than Words or
        /// Phrases throws.
        /// </summary>
        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "word_listen_click";
                    case LessonContentType.Phrases:
                        return "pre_cm_listen_click";
                    default:
                        throw new ArgumentException();
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();
            // Collected once here; every instance found is toggled around each click wait and
            // reset when the lesson resets.
            _additionalAnimatedObjects = FindObjectsOfType<AdditionalAnimatedObject>();
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return LessonTutorialHelper.TryExecuteTutorial(_tutorial);

            while (!IsComplete())
            {
                // The animation group is restarted every round because SolveObject stops it at its
                // end.
                LessonVisualUtils.StartAnimationGroup(_animationGroup, _objects);
                InteractiveObject selectedObject = UnDoneObjects.ToList().Select(_selectionPolicy);
                yield return SolveObject(selectedObject, _objects);
            }
        }

        private void PlayRandomActionOnAdditionalObjects(bool value)
        {
            foreach (AdditionalAnimatedObject _object in _additionalAnimatedObjects)
            {
                _object.IdleActionsActive = value;
            }
        }

        public IEnumerator SolveObject(InteractiveObject selectedObject, IEnumerable<InteractiveObject> objectsForClick)
        {
            if (_sayShowMe)
            {
                yield return new WaitFoxSay("WhereIs");
            }

            yield return FoxController.Instance.ShowSpeechBalloon(selectedObject.Title);
            yield return new WaitForAudio(selectedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);

            // Blinking and the state change both skip inactive objects.
            BlinkObjects(objectsForClick);
            yield return SetStateToObjects(objectsForClick, ParticleEffectStates.Unknown);
            PlayRandomActionOnAdditionalObjects(true);
            var clickWaiter = new WaitForObjectClick(objectsForClick, true);
            yield return clickWaiter;
            PlayRandomActionOnAdditionalObjects(false);
            yield return LessonTutorialHelper.TryBeforeTutorialObjectReward(_tutorial);
            var clickedObject = clickWaiter.Current;
            SetAllObjectToNoneState();
            yield return FoxController.Instance.HideSpeechBalloon();
            LessonVisualUtils.StopAnimationGroup(_animationGroup);
            bool success = clickedObject == selectedObject;
            // Example: a correct tap with Attepts at 0 gives 10 points, with Attepts at 1 gives 8;
            // a miss always gives 0.
            int points = !success ? 0 : HowManyPointsForSuccessFromNthAttempt[(int)selectedObject.Attepts];
            int stars = PointsToStars(points, 1, MaxPointsPerWord);
            // OR-ing with the stored value keeps a word marked successful once any attempt on it
            // was right.
            SetSuccessOnWord(selectedObject.WordID, GetSuccessOnWord(selectedObject.WordID) | success);
            ++selectedObject.Attepts;
            // BestPoints and BestStars take this attempt's values, not the maximum over attempts.
            selectedObject.BestPoints = points;
            selectedObject.BestStars = stars;

            // The tap is recorded through the ASR result path as a score of either 100 or 0.
            ASRResult asrRes = ASRResultUtils.GetASRResult(!success ? 0 : 100, CutoffScores, ASRDifficulty);
            _attemptData.Add(new AttemptData(selectedObject.WordID, selectedObject.ASRGrammar, !success ? 0 : 100, asrRes, 0, success, string.Empty));
            if (success)
            {
                // The camera zooms only for objects carrying CameraZoomParams. The waiter is kept
                // in a field so a reset can snap the camera back.
                bool moveCamera = selectedObject.GameObject.GetComponent<CameraZoomParams>() != null;
                if (moveCamera)
                {
                    _cameraWaiter = new WaitCameraZoomOnObject(selectedObject, Camera.main);
                    yield return _cameraWaiter;
                }

                LessonSoundHelper.PlayObjectSuccessSound(selectedObject);
                var pd = selectedObject.GameObject.GetComponent<PlayableDirector>();
                pd.Play();
                // Waits for the timeline's full duration before the camera restore and reward
                // effects start.
                yield return new WaitForSeconds((float)pd.duration);
                if (moveCamera)
                {
                    // The restore runs in the background; its handle is stored so
                    // ResetLessonStateAndElements can stop it.
                    cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                }
                StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, selectedObject.EffectController.ParticlesPivotPoint, points, 0, true));
                yield return new WaitForSeconds(0.4f);
                var successAudio = WaitFoxSay.CreateStateDependent("Success");
                const float delay = 0.3f;
                var state = ParticleEffectStates.Accept;
                clickedObject.EffectController.SetEffectStateWithDelay(state, delay);
                // The done behaviour starts in parallel with the same 0.3 s delay as the Accept
                // effect, while the success phrase plays.
                StartCoroutine(ApplyDoneObjectBhv(clickedObject, delay, true, false));
                yield return successAudio;
                // Without the "where is" prompt, a linking phrase is said before the next round,
                // but only if unfinished objects remain.
                if (!_sayShowMe && UnDoneObjects.Any())
                {
                    yield return new WaitFoxSay("ShowMeSentence_next_phrase");
                }
            }
            else
            {
                App.Instance.ParticlesManager.SpawnParticles("pickup_frown2", clickedObject.EffectController.ParticlesPivotPoint, new Vector3());
                clickedObject.EnableAnimatorAndSetIdleTrigger();
                // If the target already counts as done after this miss, its done behaviour is
                // applied before the fail sound.
                if (selectedObject.IsDone)
                {
                    float delay = 0.3f;
                    yield return ApplyDoneObjectBhv(selectedObject, delay, true, false);
                }

                yield return LessonSoundHelper.WaitObjectFailSound();
                if (_sayShowMe)
                {
                    var failAudio = new WaitForAudio(clickedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
                    yield return FoxController.Instance.ShowSpeechBalloon(clickedObject.Title);
                    yield return failAudio;
                    yield return FoxController.Instance.HideSpeechBalloon();
                }
            }
            SetAllObjectToNoneState();
            LessonVisualUtils.StopAnimationGroup(_animationGroup);
            // Clearing the waiter means a later reset will not try to restore a camera this round
            // never moved.
            _cameraWaiter = null;
        }

        /// <summary>
        /// Handle to the background camera restore started after a successful zoom.
        /// </summary>
        Coroutine cameraMoveCoroutine;

        /// <summary>
        /// Staggers the state change by 0.02–0.04 s per active object so the icons appear one after
        /// another.
        /// </summary>
        private IEnumerator SetStateToObjects(IEnumerable<InteractiveObject> objects, ParticleEffectStates state)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear");
            foreach (var obj in objects)
            {
                if (!obj.GameObject.activeSelf)
                {
                    continue;
                }
                obj.EffectController.SetEffectState(state);
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.02f, 0.04f));
            }
            yield break;
        }

        private void BlinkObjects(IEnumerable<InteractiveObject> _objects)
        {
            var effectControllers = new List<ObjectEffectController>();
            foreach (var obj in _objects)
            {
                if (obj.GameObject.activeSelf)
                {
                    effectControllers.Add(obj.EffectController);
                }
            }
            ObjectEffectController.Blink(effectControllers, 3, null, 0.8f, 0.3f);
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();
            // Camera cleanup happens only if a zoom is still pending from the current round.
            if (_cameraWaiter != null)
            {
                if (cameraMoveCoroutine != null)
                {
                    StopCoroutine(cameraMoveCoroutine);
                }

                _cameraWaiter.ResetCameraImmediately();
            }
            foreach (var element in _additionalAnimatedObjects)
            {
                element.ResetObject();
            }
            foreach (var interactiveObject in _objects)
            {
                // Stopping the director and toggling the GameObject returns each object to its
                // starting pose. Every object is expected to carry a PlayableDirector.
                var pd = interactiveObject.GameObject.GetComponent<PlayableDirector>();
                pd.Stop();
                interactiveObject.GameObject.SetActive(false);
                interactiveObject.GameObject.SetActive(true);
            }
        }
    }
}
