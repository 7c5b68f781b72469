/*
 * Runs a listen-only tap lesson. Each round refreshes object states and lets the scene's extra
 * animated props play idle actions while it waits for a tap on an unfinished object. It then takes
 * that object through a fixed sequence: an optional camera zoom, a bubble shown while the word
 * sound plays, and the object's PlayableDirector timeline. The word is recorded as solved with
 * full points and a score-100 attempt. The camera waiter, restore coroutine and bubble are kept in
 * fields so ResetLessonStateAndElements can stop or remove whatever an interrupted round left
 * behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Dramevio.PreSchool
{
    public class LessonAnimatedTapListen : BaseLesson
    {
        [Header("Lesson Animated Listen")]
        [SerializeField]
        private SoundPlayer.AudioType _audioType;

        private UBubble _bubble;
        private AdditionalAnimatedObject[] _additionalAnimatedObjects;
        private UnityEngine.Coroutine cameraMoveCoroutine;
        private WaitCameraZoomOnObject _cameraWaiter;

        public LessonAnimatedTapListen()
        {
        }

        public override string IntMode
        {
            get
            {
                // Words and Phrases map to their mode strings, and any other content type throws
                // ArgumentException.
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "word_tap_listen";

                    case LessonContentType.Phrases:
                        return "pre_cm_sentence_listen";
                    default:
                        throw new System.ArgumentException();
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            // FindObjectsOfType collects every active AdditionalAnimatedObject in the scene, not
            // only those tied to the lesson objects.
            _additionalAnimatedObjects = FindObjectsOfType<AdditionalAnimatedObject>();
        }

        protected override IEnumerator MainCoroutine()
        {
            // Each pass solves exactly one tapped object, so the loop runs once per undone object
            // until IsComplete holds.
            while (!IsComplete())
            {
                yield return ApplyObjectStates(_objects);

                // Idle actions run only during the wait for a tap and are switched off before the
                // object's own sequence starts.
                PlayRandomActionOnAdditionalObjects(value: true);
                var waiter = new WaitForObjectClick(UnDoneObjects, true);
                yield return waiter;
                PlayRandomActionOnAdditionalObjects(value: false);

                var obj = waiter.Current;
                yield return SolveObject(obj);
            }
        }

        private void PlayRandomActionOnAdditionalObjects(bool value)
        {
            foreach (var obj in _additionalAnimatedObjects)
                obj.IdleActionsActive = value;
        }

        private IEnumerator SolveObject(InteractiveObject obj)
        {
            // Only objects carrying CameraZoomParams zoom the camera, and the same flag later
            // decides whether the camera is restored.
            bool moveCamera = obj.GameObject.GetComponent<CameraZoomParams>() != null;
            if (moveCamera)
            {
                _cameraWaiter = new WaitCameraZoomOnObject(obj, Camera.main);
                yield return _cameraWaiter;
            }

            obj.InvokeBeforeAction();

            SetAllObjectToNoneState();
            App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear_out");

            obj.PlayWinAnimation();
            yield return new WaitForSeconds(0.2f);

            _bubble = LocalUIObjects.Instance.CreateWidget<UBubble>();
            yield return _bubble.Show(obj);

            // Play obj sound
            var waiter = new WaitForAudio(obj.WordSound, _audioType);
            yield return waiter;

            yield return _bubble.HideAndDestroy();

            LessonSoundHelper.PlayObjectSuccessSound(obj);

            var pd = obj.GameObject.GetComponent<PlayableDirector>();
            pd.Play();
            // The timeline duration is a double, so it is cast to build the wait, and the
            // coroutine resumes only after the whole timeline has played.
            yield return new WaitForSeconds((float)pd.duration);

            if (moveCamera)
            {
                // The restore is started rather than awaited, so the star animation begins at
                // once; the handle is kept so a reset can stop it.
                cameraMoveCoroutine = StartCoroutine(_cameraWaiter.RestoreCameraPosition());
            }

            StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, obj.EffectController.ParticlesPivotPoint, MaxPointsPerWord, 0, true));

            // The lesson has no failure path, so every tapped object is credited with success, one
            // star and MaxPointsPerWord points.
            SetSuccessOnWord(obj.WordID, true);
            obj.BestStars = 1;
            obj.BestPoints = MaxPointsPerWord;

            // Create asr result
            DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);

            // Update prog data
            _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100,
                asrRes, 0, true, string.Empty));
            // Object BHV

            if (_successObjectBhv != DoneObjectBhv.None)
                yield return ApplyDoneObjectBhv(obj, 0f, true, true);
            obj.DisableAnimator();
            obj.InvokeAfterAction();

            // Clearing the waiter after a finished round keeps ResetLessonStateAndElements from
            // snapping the camera for a round that already restored it.
            _cameraWaiter = null;
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            foreach (var obj in _additionalAnimatedObjects)
                obj.ResetObject();
            foreach (var obj in _objects)
            {
                var pd = obj.GameObject.GetComponent<PlayableDirector>();
                // The timeline is stopped, then the GameObject is deactivated and reactivated so
                // its components run OnDisable and OnEnable and return to their start state.
                pd.Stop();

                obj.GameObject.SetActive(false);
                obj.GameObject.SetActive(true);
            }
            // A waiter is present only if a solve was interrupted, so any pending restore is
            // stopped before the camera is reset immediately.
            if (_cameraWaiter != null)
            {
                if (cameraMoveCoroutine != null)
                {
                    StopCoroutine(cameraMoveCoroutine);
                }
                _cameraWaiter.ResetCameraImmediately();
            }

            if (_bubble != null)
            {
                Destroy(_bubble.gameObject);
                _bubble = null;
            }
        }
    }
}
