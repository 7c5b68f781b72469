/*
 * Runs a feeding lesson in which the child repeats the name of each food aloud after feeding it to
 * the panda. MainCoroutine repeatedly hands at most three unfinished objects to
 * LessonFeedingRepeatController.WaitForEat, and then passes the eaten food to SolveObject.
 * SolveObject has the fox say the word and then waits on speech recognition, replaying the word
 * whenever the child cancels. After a result arrives it scores the object and plays the feedback.
 * _zoomer and _recognitionWaiter outlive a single call, and CancelAudioRecord reaches into the
 * running recognition through the repeat balloon's callback.
 */
using Preschool.Zoomer;
using Dramevio;
using Dramevio.Core;
using DorneRen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonFeedingRepeat : LessonMiniGame
    {
        private const string MINIGAME_PREFAB_PATH = "MiniGames/feeding_lesson_root";

        [Header("LessonFeedingShow")]
        [SerializeField] private LessonFeedingRepeatController _controller;

        /// <summary>
        /// Created on demand in SolveObject from the eaten food, and destroyed after each
        /// recognition result or on reset, so null means no zoom view is on screen.
        /// </summary>
        private Zoomer _zoomer;
        /// <summary>
        /// Kept across loop passes and across calls, so a cancelled recognition from the previous
        /// pass is what makes the next pass replay the word.
        /// </summary>
        private WaitAudioRecognition _recognitionWaiter;
        /// <summary>
        /// Updated after every recognition that was not cancelled, and true only when that
        /// recognition reported a microphone recording error.
        /// </summary>
        public bool MicRecordCanceled { get; private set; }

        public override string IntMode { get { return "panda_speak"; } }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            if (_controller != null)
            {
                _controller.gameObject.SetActive(true);
            }
        }

        protected override IEnumerator MainCoroutine()
        {
            // Must come first, because StartFeeding subscribes the drag handlers that let
            // WaitForEat ever finish.
            yield return _controller.StartFeeding();

            while (!IsComplete())
            {
                // The list is cut to its first three entries; for example, with 5 unfinished
                // objects RemoveRange(3, 2) leaves indexes 0 to 2, and WaitForEat puts each one
                // into the hand at the same index.
                List<InteractiveObject> objs = UnDoneObjects.ToList();

                if (objs.Count > 3)
                {
                    objs.RemoveRange(3, objs.Count - 3);
                }

                yield return _controller.WaitForEat(objs);
                // LastEatedFood is the food released into the panda's mouth, and SolveObject maps
                // it back to a lesson object by FoodType.
                yield return SolveObject(_controller.LastEatedFood);
            }

            // The repeating emotion timer is stopped first, so it cannot trigger another idle
            // animation over the farewell.
            _controller.StopWaitingEmotion();

            _controller.PandaController.SayFarewell();
        }

        /// <summary>
        /// Finds the first unfinished object whose PickedFood has the same FoodType as the eaten
        /// food; if there is none it ends at once and MainCoroutine simply starts another round.
        /// </summary>
        public IEnumerator SolveObject(PickedFood lastEatedFood)
        {
            var eatedObj = default(InteractiveObject);

            foreach (var item in UnDoneObjects)
            {
                if (item.GameObject.GetComponent<PickedFood>().FoodType == lastEatedFood.FoodType)
                {
                    eatedObj = item;
                    break;
                }
            }

            if (eatedObj == null)
            {
                yield break;
            }

            // Reused if a zoomer is still open from an earlier call; otherwise it is built from
            // the eaten food's object.
            if (_zoomer == null)
            {
                _zoomer = CreateZoomer(lastEatedFood.gameObject);
            }
            yield return FoxController.Instance.ShowSpeechBalloon(eatedObj.Title, eatedObj.WordSound);
            yield return new WaitForAudio(eatedObj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
            yield return FoxController.Instance.HideSpeechBalloon();

            // Each pass shows the repeat balloon and waits for recognition. When the previous pass
            // was cancelled, the word is spoken again first, with the mic hidden while the fox
            // talks. Only a recognition that was not cancelled leaves the loop.
            while (true)
            {
                if (_recognitionWaiter != null && _recognitionWaiter.Cancelled)
                {
                    yield return FoxController.Instance.HideRepeatBaloon();
                    yield return FoxController.Instance.ShowSpeechBalloon(eatedObj.Title, eatedObj.WordSound);
                    _zoomer.HideMic();

                    yield return new WaitForAudio(eatedObj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
                    yield return FoxController.Instance.HideSpeechBalloon();
                    _zoomer.ShowMic();
                }

                yield return FoxController.Instance.ShowRepeatBaloon(CancelAudioRecord);

                // The recognizer receives whatever ShowMic returns, together with the object's
                // grammar, and the reference is kept so that CancelAudioRecord can cancel this
                // exact waiter.
                _recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(), eatedObj.ASRGrammar, true);
                yield return _recognitionWaiter;

                if (_recognitionWaiter.Cancelled == false) { break; }
            }

            if (FoxController.Instance.SpeechBalloonIsShown)
            {
                yield return FoxController.Instance.HideSpeechBalloon();
            }

            // A cancellation that arrives after the loop ends skips scoring and feedback, and also
            // leaves the repeat balloon and the zoomer in place.
            if (_recognitionWaiter.Cancelled == true) { yield break; }
            yield return FoxController.Instance.HideRepeatBaloon();

            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError == true;
            // On a microphone error the zoomer is torn down without scoring, so the object is not
            // passed to StandartObjectFinished in this call.
            if (_recognitionWaiter.MicrophoneRecordError == true)
            {
                UnityEngine.Object.Destroy(_zoomer.gameObject);
                _zoomer = null;
            }
            else
            {
                _zoomer.ShowNothing();
                int time = _recognitionWaiter.RecordingTime;

                bool success;
                int points;
                int stars;
                // Records the recognition score on eatedObj along with the recording time and the
                // recognized file URL; StandartObjectFinished later reads the word's success and
                // the object's IsDone, BestStars and BestPoints.
                ApplyRecognitionResultToObject(eatedObj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);

                UnityEngine.Object.Destroy(_zoomer.gameObject);
                _zoomer = null;

                yield return StandartObjectFinished(eatedObj);
            }
        }

        /// <summary>
        /// Passed to the repeat balloon as its cancel action: it clears the shared current
        /// recognition and then flags this waiter, which makes the loop in SolveObject replay the
        /// word.
        /// </summary>
        private void CancelAudioRecord()
        {
            WaitAudioRecognition.ClearCurrentRecognition();
            _recognitionWaiter.Cancel();
        }

        /// <summary>
        /// Picks one of three feedback paths. A finished success starts its sound, animation and
        /// done behaviour and does not wait for them. A finished failure waits for the done
        /// behaviour, delayed by 0.4 s, and then for the fox. An unfinished object shows frown
        /// particles, waits 1 s and then the fox. All three paths end with the panda's reaction.
        /// </summary>
        private IEnumerator StandartObjectFinished(InteractiveObject obj)
        {
            bool success = GetSuccessOnWord(obj.WordID);
            string phrase = success ? "Success" : "Fail";
            if (obj.IsDone)
            {
                var delay = 0f;
                if (success)
                {
                    LessonSoundHelper.PlayObjectSuccessSound(obj);
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, new Vector3(0f, 3f, 0f), obj.BestPoints));
                    StartCoroutine(ApplyDoneObjectBhv(obj, delay, success, true));
                    FoxController.Instance.SayStateDependentPhrase(phrase);
                }
                else
                {
                    WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);

                    LessonSoundHelper.PlayObjectFailSound();
                    yield return ApplyDoneObjectBhv(obj, 0.4f, success, true);


                    yield return foxSay;
                }
            }
            else
            {
                WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);

                LessonSoundHelper.PlayObjectFailSound();
                LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");

                yield return new WaitTime(1f);
                yield return foxSay;
            }

            _controller.ShowRepeatResult(success);
        }

        /// <summary>
        /// Disables every child Animator named "centre_pivot" on the given object itself, not on a
        /// copy, before its contents go into the new zoomer.
        /// </summary>
        private Zoomer CreateZoomer(UnityEngine.GameObject obj)
        {
            Zoomer zoomer = Zoomer.CreateInstance();
            foreach (var item in obj.GetComponentsInChildren<Animator>())
            {
                if (item.name == "centre_pivot")
                {
                    print("outline hide");
                    item.enabled = false;
                }
            }
            SetZoomerContents(zoomer, obj);
            zoomer.SetContentAnimatorActive(true);
            return zoomer;
        }

        /// <summary>
        /// When Billboard components are present, a clone is made and stripped of them with
        /// DestroyImmediate, so they are already gone when SetContents reads the clone. The clone
        /// is then destroyed right after SetContents.
        /// </summary>
        private void SetZoomerContents(Zoomer zoomer, UnityEngine.GameObject contents)
        {
            var bfs = contents.GetComponentsInChildren<Billboard>();
            if (bfs.Length > 0)
            {
                var conClone = Instantiate(contents);
                Array.ForEach(conClone.GetComponentsInChildren<Billboard>(), bf => DestroyImmediate(bf));
                zoomer.SetContents(conClone, true);
                Destroy(conClone);
            }
            else
            {
                zoomer.SetContents(contents, true);
            }
        }

        /// <summary>
        /// Tears down an open zoomer and deactivates the controller, the opposite of PrepareObjects
        /// activating it.
        /// </summary>
        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();
            if (_zoomer != null)
            {
                _zoomer.ShowNothing();
                Destroy(_zoomer.gameObject);
                _zoomer = null;
            }

            if (_controller != null)
            {
                _controller.gameObject.SetActive(false);
            }
        }
    }
}
