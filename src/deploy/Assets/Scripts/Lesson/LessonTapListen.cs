/*
 * Runs a listen-only lesson: the child taps any undone object, and each tap credits the object in
 * full without speech recognition. SolveObject then plays the win animation and success sound,
 * shows a bubble while the word audio plays, plays any PlayableDirector on the object, and applies
 * the configured done behaviour. The bubble is kept in a field so ResetLessonStateAndElements can
 * remove one left open by an interrupted solve.
 */
using System;
using System.Collections;
using Dramevio.Utils.Select;
using UnityEngine;
using UnityEngine.Playables;

namespace Dramevio.PreSchool
{
	public class LessonTapListen : BaseLesson
	{
        [Header("Lesson Tap Listen")]
        [SerializeField]
        SoundPlayer.AudioType _audioType;

        //visuals
        UBubble _bubble;

        public override string IntMode
        {
            get 
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words: return "word_tap_listen";
                    case LessonContentType.Phrases: return "pre_cm_sentence_listen";
                    // Content types other than words and phrases throw.
                    default: throw new ArgumentException();
                }
            }
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return LessonTutorialHelper.TryExecuteTutorial(_tutorial);

            while (!IsComplete())
            {
                // The animation group is restarted each pass for the remaining objects and stopped
                // once a tap arrives.
                LessonVisualUtils.StartAnimationGroup(_animationGroup, UnDoneObjects);

                yield return ApplyObjectStates(_objects);

                // Any undone object may be tapped, in any order.
                WaitForObjectClick waiter = new WaitForObjectClick(UnDoneObjects, true);
                yield return waiter;

                LessonVisualUtils.StopAnimationGroup(_animationGroup);
                var obj = waiter.Current;

                yield return SolveObject(obj);
            }
        }

        public IEnumerator SolveObject(InteractiveObject obj)
        {
            obj.InvokeBeforeAction();

            SetAllObjectToNoneState();

            // Every tapped object counts as a success: one star, full points, and an attempt
            // logged with score 100.
            SetSuccessOnWord(obj.WordID, true);
            obj.BestStars = 1;
            obj.BestPoints = MaxPointsPerWord;
           
            DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(100.0f, CutoffScores, ASRDifficulty);
            _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));

            App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear_out");

            // Removing the object keeps the animation group from animating it again on later
            // passes.
            if(_animationGroup != null)
                _animationGroup.RemoveObject(obj);
            
            obj.PlayWinAnimation();
            yield return new WaitForSeconds(0.2f);
            LessonSoundHelper.PlayObjectSuccessSound(obj);

            float length = obj.GetWinAnimationTime();
            // Example: a 1.5 s win animation waits 1.4 s after the earlier 0.2 s, while a 0.25 s
            // animation still waits the minimum 0.2 s.
            yield return new WaitForSeconds(Mathf.Max(length - 0.1f, 0.2f));

            _bubble = LocalUIObjects.Instance.CreateWidget<UBubble>();
            yield return _bubble.Show(obj);
            
            WaitForAudio audioWaiter = new WaitForAudio(obj.WordSound, _audioType);
            yield return audioWaiter;

            yield return _bubble.HideAndDestroy();
            
            StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, obj.EffectController.TotalBounds.center, MaxPointsPerWord, 0, true));

            //hard code for play videos
            PlayableDirector pd = obj.GameObject.GetComponent<PlayableDirector>();
            // An object carrying a PlayableDirector has its timeline played, and the lesson waits
            // for its full duration.
            if (pd != null)
            {
                pd.Play();
                yield return new WaitForSeconds((float)pd.duration);
            }

            yield return new WaitForSeconds(0.4f);

            if(_successObjectBhv != DoneObjectBhv.None)
                yield return ApplyDoneObjectBhv(obj, 0f, true, true);

            obj.DisableAnimator();

            obj.InvokeAfterAction();
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            // HideAndDestroy has usually destroyed the bubble already; Unity's null comparison
            // then skips it, so only a bubble left by an interrupted solve is destroyed here.
            if(_bubble != null)
            {
                Destroy(_bubble.gameObject);
                _bubble = null;
            }
        }

	}

}
