/*
 * Runs a dialog lesson. The player taps an object in the scene, and every unfinished item that
 * shares that object's GameObject plays as a line of dialog in a speech bubble, alternating
 * between two actors found in the scene. Depending on the dialog type, a line is either only
 * listened to or must be repeated into the microphone and scored by speech recognition. A spoken
 * line that does not become done is retried. In the single-actor repeat modes, both the
 * scored-item count and the final result include only the lines that fall to the repeating actor.
 */
using DorneRen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool
{
  public class LessonObjectDialog : BaseLesson
  {
    [Header("Lesson Multi Object Dialog")]
    [SerializeField]
		private SoundPlayer.AudioType _audioType;
		[SerializeField]
		private DialogType _dialogType;

		private GameObject _actor1;
		private GameObject _actor2;
		private DialogBubble _bubble;

		public DialogType DialogType { get => _dialogType; set => _dialogType = value; }

		/// <summary>
		/// Listen, and any other type not listed, gives an empty mode string.
		/// </summary>
		public override string IntMode
		{
			get
			{
				switch (_dialogType)
				{
					case DialogType.RepeatActor1: return "pre_cm_object_repeat_A";
					case DialogType.RepeatActor2: return "pre_cm_object_repeat_B";
					case DialogType.RepeatAll: return "pre_cm_object_repeat_AB";
					default: return string.Empty;
				}
			}
		}

		/// <summary>
		/// The actors are looked up before the base setup runs, and again when MainCoroutine
		/// starts.
		/// </summary>
		public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
		{
			UpdateActors();
			base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
		}

		protected override IEnumerator MainCoroutine()
		{
			UpdateActors();

			while (!IsComplete())
			{
        // Undone objects get the Unknown effect state so they stand out as choices. All objects go
        // back to the none state once one is tapped.
        var undone = UnDoneUniqueObjects;

        foreach (var undoneItem in undone)
        {
          undoneItem.EffectController.SetEffectState(ParticleEffectStates.Unknown);
        }

        var clickWaiter = new WaitForObjectClick(undone);
        yield return clickWaiter;
        App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear_out");
        SetAllObjectToNoneState();
        InteractiveObject undoneObj = clickWaiter.Current;
        
        // The query is lazy, so IsDone is checked as the enumerator advances, and items already
        // finished are skipped.
        var currentObjs = GetUndoneObjectsByGameObject(undoneObj.GameObject).GetEnumerator();

				// Each tapped group starts with actor 1, and the actor flips after every finished
				// line.
				GameObject actor = _actor1;
				bool repeat = false;

        // While repeat is true, short-circuiting skips MoveNext, so Current stays on the same item
        // and the line plays again.
        while (repeat || currentObjs.MoveNext())
        {
	        InteractiveObject currentObj = currentObjs.Current;

          // A line is listen-only in Listen mode, or when it belongs to the actor the player is
          // not voicing. For example, in RepeatActor1 the first line (actor 1) must be spoken,
          // while the second (actor 2) is only heard.
          bool justListen = _dialogType == DialogType.Listen
                              || (_dialogType == DialogType.RepeatActor1 && actor == _actor2)
                              || (_dialogType == DialogType.RepeatActor2 && actor == _actor1);

          currentObj.InvokeBeforeAction();
          repeat = false;
          _bubble = LocalUIObjects.Instance.CreateWidget<DialogBubble>();
          _bubble.Show(currentObj.Title, actor);
					_bubble.SetState(DialogBubble.State.Listen);
	        yield return new WaitForAudio(currentObj.WordSound, _audioType);

          if (!justListen)
          {
            _bubble.SetState(DialogBubble.State.WaitPress);
            yield return _bubble.WaitMicButtonPressed();
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            _bubble.SetState(DialogBubble.State.Pressed);
            yield return new WaitForSeconds(0.5f);
            var recognition = new WaitAudioRecognition(_bubble.ShowMic(), currentObj.ASRGrammar, true);
            yield return recognition;

            // A recording error throws away the bubble and replays the same line without scoring
            // it.
            if (recognition.MicrophoneRecordError)
            {
              Destroy(_bubble.gameObject);
              repeat = true;
              continue;
            }

            _bubble.DestroyMic();
            int time = recognition.RecordingTime;
            bool success;
            int points;
            int stars;
            ApplyRecognitionResultToObject(currentObj, recognition.Current, time, out success, out points, out stars, recognition.RecognizedFileURL);
            string phrase = success ? "Success" : "Fail";

            // When scoring makes the item done, the bubble shows accept or reject, the fox reacts
            // and the next line goes to the other actor. Otherwise the line is rejected and the
            // same actor repeats it.
            if(currentObj.IsDone)
            {
              var state = success ? DialogBubble.State.Accept : DialogBubble.State.Reject;

              if(success)
              {
                _bubble.SetState(state);
                StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _bubble.StarsPivot, points, 0, false));
              }
              else
              {
                LessonSoundHelper.PlayObjectFailSound();
                _bubble.SetState(state);
              }

              var foxSay = WaitFoxSay.CreateStateDependent(phrase);
              yield return foxSay;
              actor = actor == _actor1 ? _actor2 : _actor1;
            }
            else
            {
              _bubble.SetState(DialogBubble.State.Reject);
              LessonSoundHelper.PlayObjectFailSound();
              var foxSay = WaitFoxSay.CreateStateDependent(phrase);
              yield return new WaitTime(1f);
              yield return foxSay;
              repeat = true;
            }
          }
          else
          {
            actor = actor == _actor1 ? _actor2 : _actor1;
            // Listen-only lines always count as a success. Only pure Listen mode also grants full
            // points, one star and a recognition attempt scored 100.
            SetSuccessOnWord(currentObj.WordID, true);

            if (_dialogType == DialogType.Listen)
            {
              currentObj.BestStars = 1;
              currentObj.BestPoints = MaxPointsPerWord;
              var asrRes = ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);
              _attemptData.Add(new AttemptData(currentObj.WordID,
                                              currentObj.ASRGrammar,
                                              100,
                                              asrRes));
              _bubble.SetState(DialogBubble.State.Accept);
              StartCoroutine(LessonVisualUtils.CreateResultAnimation(0, _bubble.StarsPivot, MaxPointsPerWord, 0, false));
              yield return new WaitForSeconds(1f);
            }
          }

          // After-action hooks fire only for lines that will not be replayed.
          if (!repeat)
          {
            currentObj.InvokeAfterAction();
          }

          Destroy(_bubble.gameObject);
        }
				
				// The win animation plays only when the object has an animator, and the loop waits
				// for its length.
				if(undoneObj.AnimatorComponent != null)
				{
					undoneObj.PlayWinAnimation();
					yield return new WaitForSeconds(undoneObj.GetWinAnimationTime());
				}

				// The done behaviour runs on its own coroutine. The loop waits 0.1 seconds and
				// then returns to object choice.
				StartCoroutine(ApplyDoneObjectBhv(undoneObj, 0, true, true));
				yield return new WaitForSeconds(0.1f);
        SetAllObjectToNoneState();
			}
		}

		/// <summary>
		/// In the RepeatActor modes, the result counts only the repeating actor's lines by
		/// position. For example, with five objects in RepeatActor1, go flips to actor 1 for
		/// objects 0, 2 and 4, so the maximum is 3 × MaxPointsPerWord and only those objects'
		/// BestPoints are added. Other modes use the base result.
		/// </summary>
		protected override void Complete()
		{
			if (_dialogType == DialogType.RepeatActor1 || _dialogType == DialogType.RepeatActor2)
			{
				int maxResultPoints = 0;
				int resultPoints = 0;
				var go = _actor2;

				foreach (var io in _objects)
				{
					go = go == _actor1 ? _actor2 : _actor1;

					if (_dialogType == DialogType.RepeatActor1 && go == _actor2)
						continue;

					if (_dialogType == DialogType.RepeatActor2 && go == _actor1)
						continue;

					maxResultPoints += MaxPointsPerWord;
					resultPoints += io.BestPoints;
				}

				var lessonResult = new LessonResult(_startTimeStamp,
																				Timestamp.Now,
																				_mechanicsActualTime,
																				maxResultPoints,
																				resultPoints,
																				ASRDifficulty,
																				_attemptData);
				_onComplete(lessonResult);
			}
			else
				base.Complete();
		}

		/// <summary>
		/// Filters _objects lazily by the done flag and by the shared GameObject.
		/// </summary>
		private IEnumerable<InteractiveObject> GetUndoneObjectsByGameObject(GameObject go)
		{
			return _objects.Where(obj => !obj.IsDone && go == obj.GameObject);
		}

		/// <summary>
		/// The scene must contain DialogActor components numbered 1 and 2. List.Find returns null
		/// when nothing matches, and reading gameObject on null throws.
		/// </summary>
		private void UpdateActors()
		{
			var actors = FindObjectsOfType<DialogActor>().ToList();
			_actor1 = actors.Find(a => a.ActorNumber == 1).gameObject;
			_actor2 = actors.Find(a => a.ActorNumber == 2).gameObject;
		}

		/// <summary>
		/// Uses the same alternation as Complete. For example, RepeatActor2 with 4 objects counts
		/// positions 1 and 3, which gives 2.
		/// </summary>
		public override int GetScoredObjectsCount(InteractiveObject[] objects)
		{
			if (_dialogType == DialogType.Listen || _dialogType == DialogType.RepeatAll)
			{
				return base.GetScoredObjectsCount(objects);
			}

			int count = 0;
			var go = _actor2;

			for (int i = 0; i < objects.Length; i++)
			{
				go = go == _actor1 ? _actor2 : _actor1;

				if (_dialogType == DialogType.RepeatActor1 && go == _actor2)
					continue;

				if (_dialogType == DialogType.RepeatActor2 && go == _actor1)
					continue;

				count++;
			}

			return count;
		}

		/// <summary>
		/// Removes a bubble left over from an interrupted line, along with its microphone.
		/// </summary>
		protected override void ResetLessonStateAndElements()
		{
			base.ResetLessonStateAndElements();

			if(_bubble != null)
			{
				_bubble.DestroyMic();
        Destroy(_bubble.gameObject);
        _bubble = null;
      }
		}
	}
}
