/*
 * Runs a listen-and-click lesson: the fox names an undone object and the child clicks one of the
 * shown objects. MainCoroutine runs the tutorial once, then loops until complete, choosing each
 * target with _selectionPolicy and passing it to SolveObject together with the clickable objects.
 * A correct click scores according to how many attempts the object has already had; a wrong click
 * names the clicked object when _sayShowMe is set. Every attempt is recorded in _attemptData with
 * a score of 100 or 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Utils.Select;
using DorneRen;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonShowMe : BaseLesson
    {
        /// <summary>
        /// Points for a correct click, indexed by the attempts made before it: first try 10, second
        /// 8, third 3.
        /// </summary>
        private static readonly int[] HowManyPointsForSuccessFromNthAttempt = new int[] { 10, 8, 3 };


        [Header("Show me options")]
        [SerializeField] private SelectUtils.Policy _selectionPolicy = SelectUtils.Policy.Random;
        /// <summary>
        /// When true, the fox asks "WhereIs" and names a wrongly clicked object; when false, a
        /// next-phrase line follows each success while undone objects remain.
        /// </summary>
        [SerializeField] private bool _sayShowMe = true;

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
                        throw new System.ArgumentException();
                }
            }
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return LessonTutorialHelper.TryExecuteTutorial(_tutorial);
            while (!IsComplete())
            {
                // The animation group is restarted for every target because SolveObject stops it.
                LessonVisualUtils.StartAnimationGroup(_animationGroup, _objects);

                var selectedObject = SelectUtils.Select(UnDoneObjects.ToList(), _selectionPolicy);
                yield return SolveObject(selectedObject, _objects);
            }
        }
        
        public IEnumerator SolveObject(InteractiveObject selectedObject, IEnumerable<InteractiveObject> objectsForClick)
        {
            if (_sayShowMe)
                yield return new WaitFoxSay("WhereIs");

            yield return FoxController.Instance.ShowSpeechBalloon(selectedObject.Title);
            yield return new WaitForAudio(selectedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);

            // Active objects blink, then get the Unknown effect state one after another.
            BlinkObjects(objectsForClick);
            yield return SetStateToObjects(objectsForClick, ParticleEffectStates.Unknown);

            yield return LessonTutorialHelper.TryBeforeExecuteTutorialObject(_tutorial);

            var clickWaiter = new WaitForObjectClick(objectsForClick, true);
            yield return clickWaiter;

            yield return LessonTutorialHelper.TryBeforeTutorialObjectReward(_tutorial);

            var clickedObject = clickWaiter.Current;

            SetAllObjectToNoneState();
            yield return FoxController.Instance.HideSpeechBalloon();
            LessonVisualUtils.StopAnimationGroup(_animationGroup);

            var success = selectedObject == clickedObject;
            // Uses Attepts before the increment below, e.g. success on the second click reads
            // index 1 and gives 8 points.
            var points = success ? HowManyPointsForSuccessFromNthAttempt[(int)selectedObject.Attepts] : 0;
            // Converts points to stars on the range 1 to MaxPointsPerWord.
            int stars = BaseLesson.PointsToStars(points, 1, MaxPointsPerWord);

            // Success is sticky: once a word has succeeded, a later failure does not clear it.
            SetSuccessOnWord(selectedObject.WordID, GetSuccessOnWord(selectedObject.WordID) || success);
            selectedObject.Attepts++;
            // BestPoints and BestStars are overwritten by this attempt, including with 0 on a
            // failure.
            selectedObject.BestPoints = points;
            selectedObject.BestStars = stars;
            var asrRes = ASRResultUtils.GetASRResult(success ? 100 : 0, CutoffScores, ASRDifficulty);
            _attemptData.Add(new AttemptData(selectedObject.WordID, selectedObject.ASRGrammar, success ? 100 : 0, asrRes, 0, success));

            if(success)
            {
                selectedObject.PlayWinAnimation();
                LessonSoundHelper.PlayObjectSuccessSound(selectedObject);

                float length = selectedObject.GetWinAnimationTime();
                // Waits for the win animation, but at least 0.4 s.
                yield return new WaitForSeconds(Mathf.Max(length, 0.4f));

                StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, selectedObject.EffectController.TotalBounds.center, points, 0));
                yield return new WaitForSeconds(0.4f);
                // The success phrase waiter is created before the accept effect and done behaviour
                // start, so all three run together and only the phrase is awaited.
                var successAudio = WaitFoxSay.CreateStateDependent("Success");
                float delay = 0.3f;
                clickedObject.EffectController.SetEffectStateWithDelay(ParticleEffectStates.Accept, delay);
                StartCoroutine(ApplyDoneObjectBhv(clickedObject, delay, true, false));
                yield return successAudio;

                if (!_sayShowMe && UnDoneObjects.Any())
                    yield return new WaitFoxSay("ShowMeSentence_next_phrase");
            }
            else
            {
                // A wrong click gives frown particles on the clicked object and returns it to
                // idle.
                LessonVisualUtils.SpawnParticlesAtBoundsCenter(clickedObject, "pickup_frown2");
                clickedObject.EnableAnimatorAndSetIdleTrigger();
                // If the target is already done after this failure, its done behaviour is applied
                // and awaited.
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

            // Effects and animations are reset on both paths before the next target.
            SetAllObjectToNoneState();
            LessonVisualUtils.StopAnimationGroup(_animationGroup);
        }
        
        private IEnumerator SetStateToObjects(IEnumerable<InteractiveObject> objects, ParticleEffectStates state)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear");
            foreach(var obj in objects)
            {
                // Inactive objects are skipped and add no delay.
                if(!obj.GameObject.activeSelf)
                    continue;

                obj.EffectController.SetEffectState(state);
                // Random 0.02–0.04 s stagger between objects.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.02f, 0.04f));
            }
        }

        private void BlinkObjects(IEnumerable<InteractiveObject> _objects)
        {
            var objects = new List<ObjectEffectController>();
            foreach(var item in _objects)
            {
                if(item.GameObject.activeSelf)
                    objects.Add(item.EffectController);
            }
            // Only active objects' effect controllers blink, passing 3 with no callback.
            ObjectEffectController.Blink(objects, 3, null);
        }
    }
}
