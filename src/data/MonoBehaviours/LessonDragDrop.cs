/*
 * Runs a drag-and-drop word lesson. The player drags inventory tools onto the zones of unfinished
 * objects, and each correct drop is then solved by listening or by repeating the word aloud.
 * MainCoroutine shows the inventory, fills it from the scene's tool container and runs the
 * optional tutorial. It then loops until the lesson is complete, waiting for a correct drop and
 * handing the matched object to SolveObjectListen or SolveObjectRepeat. In Repeat mode a Zoomer
 * with a microphone shows the object, and CancelAudioRecord lets the player restart a recording.
 * ResetLessonStateAndElements tears down the zoomer, the inventory view and the tools.
 */
using Dramevio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
	public class LessonDragDrop : BaseLesson
	{
		public enum Mode
		{
			Repeat = 0,
			Listen = 1
		}
		
		[Header("LessonPuzzle")]
		[SerializeField]
		private Mode _mode;
		
		private InventoryToolsContainer _toolsContainer;
		private WaitAudioRecognition _recognitionWaiter;
		private InventoryView _inventoryView;
		private global::Preschool.Zoomer.Zoomer _zoomer;
		
		/// <summary>
		/// Maps the serialized mode to the analytics int-mode string; any value outside the enum
		/// throws.
		/// </summary>
		public override string IntMode {
			get {
				switch (_mode)
				{
					case Mode.Repeat:
						return "word_drag_repeat";
					case Mode.Listen:
						return "word_drag_listen";
					default:
						throw new NotImplementedException("Int mode not implemented");
				}
			}
		}
		
		protected override IEnumerator MainCoroutine()
		{
			var inventory = LocalUIObjects.Instance.InventoryGO;
			inventory.SetActive(true);

			_inventoryView = inventory.GetComponentInChildren<InventoryView>(true);
			yield return _inventoryView.AnimatedShowCoroutine();

			// Interaction stays off while tools are added and the tutorial is prepared, and is
			// turned on again at the top of each round.
			InventoryController.Instance.UserInteractionEnabled = false;

			_toolsContainer = FindObjectOfType<InventoryToolsContainer>();
			var tools = _toolsContainer.Objects;
			foreach (var tool in tools) {
				InventoryController.Instance.AddTool(tool);
			}

			yield return LessonTutorialHelper.TryPrepareTutorial(_tutorial);

			while (!IsComplete())
			{
				InventoryController.Instance.UserInteractionEnabled = true;

				// Only tools whose drop zone is still an unfinished object's GameObject can be
				// dropped this round, so finished objects cannot be matched again.
				List<Draggable> undoneDraggables = new List<Draggable>();
				foreach (var tool in tools)
				{
					if (UnDoneObjects.Any(unDoneObject => unDoneObject.GameObject == tool.DragApplyZone))
						undoneDraggables.Add(tool);
				}

				WaitForPuzzleApply puzzleWaiter = new WaitForPuzzleApply(undoneDraggables);
				yield return puzzleWaiter;

				// A wrong drop only plays the error sound and starts a new round.
				if (!puzzleWaiter.Success)
				{
					App.Instance.SoundPlayer.PlaySound("sfx/incorrect_action", false);
					continue;
				}

				LessonTutorialHelper.TryFinishTutorial(_tutorial);

				InventoryController.Instance.UserInteractionEnabled = false;

				var zone = puzzleWaiter.CorrectZone;

				// The correct zone came from undoneDraggables, so an unfinished object with that
				// GameObject is expected to exist here.
				var obj = UnDoneObjects.FirstOrDefault(unDoneObject => unDoneObject.GameObject == zone);

				obj.EffectController.Saturate(0.3f);

				switch (_mode)
				{
					case Mode.Listen:
						yield return SolveObjectListen(obj);
						break;
					case Mode.Repeat:
						yield return SolveObjectRepeat(obj);
						break;
					default:
						// An unknown mode skips solving and starts the next round.
						continue;
				}
			}
			// Repeat mode hides the inventory in SolveObjectRepeat and shows it again only while
			// unfinished objects remain, so only Listen mode needs a final hide.
			if (_mode == Mode.Listen)
			{
				_inventoryView.AnimatedHide();
			}
		}

		/// <summary>
		/// Listen mode needs no speech. The word gets full marks and an attempt with score 100 is
		/// recorded before the fox balloon shows the title and plays the word.
		/// </summary>
		private IEnumerator SolveObjectListen(InteractiveObject obj)
		{
			SetSuccessOnWord(obj.WordID, true);
			SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);

			var finalReskt = DorneRen.ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);

			_attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, finalReskt, 0, true));


			obj.PlayWinAnimation();
			yield return LessonSoundHelper.WaitObjectSuccessSound(obj);

			yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);

			var gwWaiter = new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
			yield return gwWaiter;

			StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, obj.EffectController.TotalBounds.center,
				MaxPointsPerWord, 0));

			yield return new WaitForSeconds(0.4f);

			yield return FoxController.Instance.HideSpeechBalloon();
		}
		
		/// <summary>
		/// Loops until the object is done. Each pass has the fox say the word, then records the
		/// player, and a cancelled recording starts the recording again rather than the pass. A
		/// result that leaves the object unfinished destroys the zoomer and plays fail feedback,
		/// and the next pass creates a fresh zoomer.
		/// </summary>
		private IEnumerator SolveObjectRepeat(InteractiveObject obj)
		{
			_inventoryView.AnimatedHide();
			while (!obj.IsDone)
			{
				yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);
				yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
				yield return new WaitForSeconds(0.5f);
				// The zoomer is created only when missing, so it survives cancelled recordings but
				// not a scored attempt.
				if (_zoomer == null)
				{
					_zoomer = CreateZoomer(obj);
				}

				yield return FoxController.Instance.HideSpeechBalloon();
				
                
                // Cleared so the first pass of the do loop skips the replay branch.
                _recognitionWaiter = null;
				
				do
				{
					// After a cancel the word is replayed with the mic hidden, and the mic is
					// shown again before the next recording.
					if (_recognitionWaiter != null && _recognitionWaiter.Cancelled)
					{
						yield return FoxController.Instance.HideRepeatBaloon();
						yield return FoxController.Instance.ShowSpeechBalloon(obj.Title,obj.WordSound);
						_zoomer.HideMic();
						yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);	
						yield return FoxController.Instance.HideSpeechBalloon(); 
						_zoomer.ShowMic();
					}
					// CancelAudioRecord is given to the repeat balloon as its cancel action.
					yield return FoxController.Instance.ShowRepeatBaloon(CancelAudioRecord);
					_recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(),obj.ASRGrammar, true);
					yield return _recognitionWaiter;
				} while (_recognitionWaiter.Cancelled);

				yield return FoxController.Instance.HideRepeatBaloon();
				if (_recognitionWaiter.MicrophoneRecordError)
				{
				}
				else
				{
					float score = _recognitionWaiter.Current;
					int time = _recognitionWaiter.RecordingTime;
					bool success;
					int points;
					int stars;
					ApplyRecognitionResultToObject(obj, score, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);

					string phrase = success ? "Success" : "Fail";
					if (_recognitionWaiter.MicrophoneRecordError)
					{
						Destroy(_zoomer.gameObject);
						_zoomer = null;
					}

					// In both branches below the zoomer is destroyed and set to null before any
					// feedback is played.
					if (obj.IsDone)
					{
						Destroy(_zoomer.gameObject);
						_zoomer = null;
						if (success)
						{
							obj.PlayWinAnimation();
							LessonSoundHelper.PlayObjectSuccessSound(obj);
							yield return new WaitForSeconds(0.4f);
							StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points,
								0));
							yield return new WaitForSeconds(0.4f);

							// The inventory comes back only if unfinished objects remain for
							// another drop.
							if (UnDoneObjects.Any())
							{
								_inventoryView.AnimatedShow();
							}

							WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);
							yield return foxSay;
						}
						else
						{
						    if (UnDoneObjects.Any())
						    {
						        _inventoryView.AnimatedShow();
						    }
							LessonSoundHelper.PlayObjectFailSound();

							WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);
							yield return foxSay;
						}
					}
					else
					{
						Destroy(_zoomer.gameObject);
						_zoomer = null;

						WaitFoxSay foxSay = WaitFoxSay.CreateStateDependent(phrase);
						LessonSoundHelper.PlayObjectFailSound();
					    yield return new WaitTime(1f);
						yield return foxSay;
					    
					}
				}
				
			}
			
		}

		/// <summary>
		/// Removes the zoomer, hides the inventory without animation and empties the inventory of
		/// tools.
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

			if (_inventoryView != null)
			{
				_inventoryView.InstantHide();
			}

			// The items are copied to an array first, so removing tools does not change the
			// sequence being looped over.
			var items = InventoryController.Instance.Items.ToArray();
			foreach (var item in items)
			{
				InventoryController.Instance.RemoveTool(item);
			}
		}

		/// <summary>
		/// Uses the left bubble style when the fox balloon style is ZoomLeft and the right style
		/// otherwise, pivoted at the fox zone's bubble point.
		/// </summary>
		private DialogBubble SpawnDialogBubbleAtFoxController(string text)
		{
			FoxController fox = FoxController.Instance;
			FoxZone zone = fox.FoxZone;
			RectTransform bubblePivot = zone.GetDialogBubblePivot(fox.BaloonStyle);
			var bubbleWidget = LocalUIObjects.Instance.CreateWidget<DialogBubble>();
			bubbleWidget.Show(text, bubblePivot, FoxController.Instance.BaloonStyle == SpeechBalloon.Style.ZoomLeft ? DialogBubble.Style.Left : DialogBubble.Style.Right);
			return bubbleWidget;

		}
		
		private global::Preschool.Zoomer.Zoomer CreateZoomer(InteractiveObject obj)
		{
			var zoomer = global::Preschool.Zoomer.Zoomer.CreateInstance();

			SetZoomerContents(zoomer, obj.GameObject);

			// Letters keep the zoomer's default title, the listed word types get an empty title,
			// and any other type only logs a message.
			switch (obj.WordType)
			{
				case WordType.Letter:
					break;
				case WordType.Noun:
				case WordType.Number:
				case WordType.Phrase:
				case WordType.Verb:
				case WordType.Adjective:
				case WordType.Preposition:
					zoomer.SetTitle(string.Empty);
					break;
                default:
                    Debug.Log("New WordType, check here");
                    break;
			}

			zoomer.SetContentAnimatorActive(true);
			return zoomer;
		}

		/// <summary>
		/// If the object has Billboard components, a clone without them is handed to the zoomer and
		/// then destroyed; otherwise the original object is passed.
		/// </summary>
		private void SetZoomerContents(global::Preschool.Zoomer.Zoomer zoomer, GameObject contents)
		{
			Billboard[] allBillboards = contents.GetComponentsInChildren<Billboard>();
			if (allBillboards.Length > 0)
			{
				GameObject copy = Instantiate(contents);
				Billboard[] copyBillboards = copy.GetComponentsInChildren<Billboard>();
				foreach (var billboard in copyBillboards)
				{
					// DestroyImmediate removes the components at once, so they are gone before
					// SetContents reads the copy.
					DestroyImmediate(billboard);
				}
				zoomer.SetContents(copy, true);
				Destroy(copy);
			}
			else
			{
				zoomer.SetContents(contents, true);
			}
		}


		/// <summary>
		/// Clears the shared current recognition and marks this waiter cancelled. That makes the
		/// recording loop in SolveObjectRepeat replay the word and record again.
		/// </summary>
		private void CancelAudioRecord()
		{
			WaitAudioRecognition.ClearCurrentRecognition();
			_recognitionWaiter.Cancel();
		}
	}
}
