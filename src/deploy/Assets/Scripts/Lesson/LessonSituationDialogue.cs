/*
 * Runs a two-actor dialogue lesson in which each undone object's phrase is shown in a speech
 * bubble and played, one object at a time in list order. DialogType decides the rest: the default
 * type credits every object automatically, and the repeat types make the child press the
 * microphone and be recognised for the chosen actor's lines or for all lines. Execute first
 * locates the two DialogActor objects. MainCoroutine, ShouldShowASR, Complete and
 * GetScoredObjectsCount all compare object GameObjects against those actors. A fresh bubble is
 * created for each object and destroyed when it is done, and ResetLessonStateAndElements removes
 * any bubble still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.Utils.Select;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonSituationDialogue : BaseLesson
    {
        [Header("Lesson Dialog")]
        [SerializeField]
        SoundPlayer.AudioType _audioType;

        [SerializeField]
        DialogType _dialogType;

        GameObject _actor1;

        GameObject _actor2;
        
        DialogBubble _bubble;

        /// <summary>
        /// Only the three repeat types have an interaction mode; the default type and any type not
        /// listed make IntMode return an empty string.
        /// </summary>
        private static readonly IReadOnlyDictionary<DialogType, string> IntModeMap = new Dictionary<DialogType, string>()
        {
            {DialogType.RepeatActor1, "pre_cm_object_repeat_A"},
            {DialogType.RepeatActor2, "pre_cm_object_repeat_B"},
            {DialogType.RepeatAll, "pre_cm_object_repeat_AB"},
        };
        public DialogType DialogType { get => _dialogType; set => _dialogType = value; }
        public override string IntMode => IntModeMap.TryGetValue(_dialogType, out string mode) ? mode : string.Empty;
        
        public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
        {   
            // Actors are resolved before the base call so that every later actor comparison uses
            // the actors in the current scene.
            UpdateActors();
            base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
        }

        protected override IEnumerator MainCoroutine()
        {
            LessonVisualUtils.StopAnimationGroup(_animationGroup);
            //first object got sound intro => animated
            bool firstObject = true;
            // Each outer pass handles one object: the first entry of UnDoneObjects, picked with
            // the First policy.
            while (!IsComplete())
            {
                //hide all objects in state None & havent else changed
                SetAllObjectToNoneState();
                //select first object in list
                InteractiveObject obj = SelectUtils.Select(UnDoneObjects.ToList(), SelectUtils.Policy.First);

                // Computed once per object, so whether recognition is needed stays fixed for all
                // of that object's retries.
                bool showAsr = ShouldShowASR(obj.GameObject);

                // A click is awaited for the very first object only, except in the default type,
                // where every object waits for a click; in repeat modes later lines follow on
                // without a tap.
                if (firstObject || _dialogType == default(DialogType))
                {
                    obj.EnableAnimator(); //in case of several anim, in wait is set random idle
                    obj.EffectController.SetEffectState(ParticleEffectStates.Unknown);
                    yield return new WaitForObjectClick(new[] { obj }, true);
                    firstObject = false;
                    App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear_out");
                }

                obj.InvokeBeforeAction();

                SetAllObjectToNoneState();
                
                _bubble = LocalUIObjects.Instance.CreateWidget<DialogBubble>();

                // Repeats play-then-answer until the object reports IsDone; each pass shows the
                // bubble again and replays the phrase.
                while (!obj.IsDone)
                {
                    _bubble.Show(obj.Title, obj.DialogAnchor);
                    _bubble.SetState(DialogBubble.State.Listen);
                    yield return new WaitForAudio(obj.WordSound, _audioType);
                    
                    if (!showAsr)
                    {
                        // Lines that need no speech are marked successful; only the default type
                        // also gives them full points, one star and a logged attempt scored 100.
                        SetSuccessOnWord(obj.WordID, true);
                        if (_dialogType == default(DialogType))
                        {
                            obj.BestStars = 1;
                            obj.BestPoints = MaxPointsPerWord;
                           
                            DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(100.0f, CutoffScores, ASRDifficulty);
                            _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));
                            _bubble.SetState(DialogBubble.State.Accept);
                            StartCoroutine(LessonVisualUtils.CreateResultAnimation(0, _bubble.StarsPivot, MaxPointsPerWord, 0, false));
                            yield return new WaitForSeconds(1);
                        }
                        
                    }
                    else
                    {
                        _bubble.SetState(DialogBubble.State.WaitPress);
                        yield return _bubble.WaitMicButtonPressed();
                        App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                        _bubble.SetState(DialogBubble.State.Pressed);
                        yield return new WaitForSeconds(0.5f); //time to understand that it's already pressed
                        WaitAudioRecognition recognition = new WaitAudioRecognition(_bubble.ShowMic(), obj.ASRGrammar, true);
                        yield return recognition;
                        _bubble.DestroyMic();

                        // A failed recording records no score and no attempt; continue restarts
                        // the inner loop, so the phrase is played again and the mic is offered
                        // again.
                        if (recognition.MicrophoneRecordError)
                        {
                            //repeat again
                            continue; //microphone wasnt started at all
                        }

                        int points;
                        int stars;
                        bool success;
                        // The recognition result, recording time and file URL set success, points
                        // and stars on the object through the out parameters.
                        ApplyRecognitionResultToObject(obj, recognition.Current, recognition.RecordingTime, out success, out points, out stars, recognition.RecognizedFileURL);

                        string phrase = success ? "Success" : "Fail";
                        DialogBubble.State state = success ? DialogBubble.State.Accept : DialogBubble.State.Reject;
                        
                        // When the object is finished, the final state is shown along with stars
                        // on success or the fail sound otherwise. When it is not finished, the
                        // fail sound and state stay up for one second before the fox's reply and
                        // the next attempt.
                        if (obj.IsDone)
                        {
                            _bubble.SetState(state);
                            if (success)
                            {
                                StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _bubble.StarsPivot, points, 0, false));
                            }
                            else
                            {
                                LessonSoundHelper.PlayObjectFailSound();
                            }
                            WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);
                            yield return foxSay;
                        }
                        else
                        {
                            WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);
                            LessonSoundHelper.PlayObjectFailSound();
                            _bubble.SetState(state);
                            yield return new WaitTime(1f);
                            yield return foxSay;
                        }
                    }
                }

                // The bubble is destroyed per object, and the next pass creates a new one.
                Destroy(_bubble.gameObject);
            }
        }

        /// <summary>
        /// Example: with RepeatActor1, an object on _actor2 returns false and is auto-credited,
        /// while an object on _actor1 returns true. With RepeatAll, every object returns true.
        /// </summary>
        protected bool ShouldShowASR(GameObject actor)
        {
            if (_dialogType == default(DialogType))
                return false;
            if (_dialogType == DialogType.RepeatActor1 && actor != _actor1)
                return false;
            if (_dialogType == DialogType.RepeatActor2 && actor != _actor2)
                return false;
            return true;
        }

        protected override void Complete()
        {
            // For RepeatActor1 and RepeatActor2, only the chosen actor's objects are scored.
            // Example: 4 objects, 2 on _actor1, MaxPointsPerWord 10: maxPoints is 20 and points is
            // the sum of those two objects' BestPoints.
            if (_dialogType != default(DialogType) && _dialogType != DialogType.RepeatAll)
            {

                // Any type other than RepeatActor1 that passes the guard counts _actor2.
                GameObject actorToCount = _dialogType == DialogType.RepeatActor1 ? _actor1 : _actor2;

                int maxPoints = 0;
                int points = 0;
                foreach(InteractiveObject o in _objects)
                {
                    if(o.GameObject != actorToCount)
                        continue;

                    maxPoints += MaxPointsPerWord;
                    points += o.BestPoints;
                }

                LessonResult lessonResult = new LessonResult(_startTimeStamp, Timestamp.Now, _mechanicsActualTime, maxPoints, points, ASRDifficulty, _attemptData);
                _onComplete.Invoke(lessonResult);
            }
            else
            {
                base.Complete();
            }
        }

        public override int GetScoredObjectsCount(InteractiveObject[] objects)
        {
            // Uses the same filter as Complete, so the reported count matches the objects that
            // contribute to maxPoints there.
            if (_dialogType != default(DialogType) && _dialogType != DialogType.RepeatAll)
            {

                GameObject actorToCount = _dialogType == DialogType.RepeatActor1 ? _actor1 : _actor2;

                int num = 0;
                foreach(InteractiveObject o in objects)
                {
                    if(o.GameObject != actorToCount)
                        continue;

                    num++;
                }
                return num;
            }
            else
                return base.GetScoredObjectsCount(objects);
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            // The bubble destroyed at the end of each object still holds a reference, but Unity's
            // overloaded equality makes a destroyed object compare equal to null, so only a live
            // bubble is cleaned up here.
            if(_bubble != null)
            {
                _bubble.DestroyMic();
                Destroy(_bubble.gameObject);
                _bubble = null;
            }
        }

        private void UpdateActors()
        {
            // The scene must contain DialogActor components numbered 1 and 2. Find returns null
            // for a missing number, and reading gameObject then throws. If a number appears more
            // than once, the first match in the returned order wins.
            List<DialogActor> actors = FindObjectsOfType<DialogActor>().ToList();
            _actor1 = actors.Find(a=>a.ActorNumber == 1).gameObject;
            _actor2 = actors.Find(a=>a.ActorNumber == 2).gameObject;
        }
    }
}
