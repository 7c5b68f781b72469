/*
 * Runs a spoken flash-card mini-game. PrepareObjects builds the card rig with its own camera and
 * one card per lesson object. MainCoroutine then puts each lesson object in turn on the
 * controller's active card, plays its word, and waits for a repeat or say tap. SolveObject records
 * speech and sets _lastRecognitionSuccess, which decides whether the card wins and the queue
 * advances or the same object is shown again. _mic is kept so LocalClear can remove a mic still on
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class LessonFlashCards : LessonMiniGame
	{
		private FlashCardsController _controller;
		private Mic _mic;
		/// <summary>
		/// Written by SolveObjectBigMicNoBaloon and read by MainCoroutine right after SolveObject
		/// returns; a failed recording leaves it false.
		/// </summary>
		private bool _lastRecognitionSuccess = false;

		public override string IntMode
		{
			get
			{
				// Only Words and Phrases map to a mode string; any other content type throws
				// ArgumentException.
				switch (_lessonContentType)
				{
					case LessonContentType.Words: return "flashcards";
					case LessonContentType.Phrases: return "flashcards_cm";
					default: throw new System.ArgumentException();
				}
			}
		}

		protected override void PrepareObjects()
		{
			base.PrepareObjects();
			GameObject cardsControllerRef = Resources.Load<GameObject>("MiniGames/flashcard_root");
			var controller = Instantiate<GameObject>(cardsControllerRef);
			Camera camera = controller.GetComponentInChildren<Camera>(true);
			// Tagging this camera MainCamera makes Camera.main resolve to it, which the controller
			// and LessonVisualUtils use for world-to-screen conversions.
			camera.tag = "MainCamera";
			// Bitmask with only the mini_game layer's bit set, used both for rendering and for
			// touch picking.
			int flashcardLayer = (1 << LayerMask.NameToLayer("mini_game"));
			camera.cullingMask = flashcardLayer;

			_eCam = new ECamera(camera, false);
			EasyTouch.instance.touchCameras.Add(_eCam);
			EasyTouch.instance.pickableLayers3D = flashcardLayer;

			_controller = controller.GetComponentInChildren<FlashCardsController>();
			_controller.Init(_instantiatedObjects.Count);
			_controller.gameObject.SetActive(true);
			_controller.RepositionCards();
			App.Instance.SoundPlayer.PlaySound("sfx/flash_cards_start");
		}

		protected override IEnumerator PlayIntroPhrase()
		{
			// Empty here because MainCoroutine calls base.PlayIntroPhrase itself once the cards
			// have played their show animations.
			yield break;
		}

		protected override IEnumerator MainCoroutine()
		{
			yield return null;
			foreach (var card in _controller.Cards)
			{
				card.PlayShow();
				yield return new WaitForSeconds(.1f);
			}
			yield return new WaitForSeconds(0.5f);
			yield return base.PlayIntroPhrase();
			// Indexes _instantiatedObjects and advances only after a success, so after a failure
			// the same object is applied again on the next pass.
			var cardIndex = 0;
			while (!IsComplete())
			{
				InteractiveObject cardData = _instantiatedObjects[cardIndex];
				FlashCard card = _controller.ActiveCard;
				card.ApplyElement(cardData);
				card.PlaySpin();
				yield return new WaitForSeconds(.5f);
				_controller.ShowTextBox(cardData.Title);
				yield return new WaitForSeconds(.1f);
				// A repeat tap hides the say button and loops to replay the word; a say tap plays
				// the button's tap animation and leaves the loop.
				while (true) //if speak - not waiting for controll tap
				{
					yield return new WaitForAudio(cardData.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
					_controller.ShowSayButton();
					_controller.ShowRepeatButton();
					yield return _controller.WaitControllTap();
					_controller.HideRepeatButton();
					if ( _controller.LastTapWasSay )
					{
						_controller.TapSayButton();
						yield return new WaitForSeconds(.5f);
						break;
					}
					else 
					{
						_controller.HideSayButton();
					}
				}
				_controller.HideTextBox();
				yield return SolveObject(cardData);
				if ( _lastRecognitionSuccess )
				{
					card.Win();
				}
				else
				{
					card.Lose();
					// The loop then restarts without Next or cardIndex++, so while IsComplete is
					// false the same object lands on the same active card again.
					yield return ApplyDoneObjectBhv(cardData, 0f, false, true);
					continue;
				}
				yield return new WaitForSeconds(.1f);
				if ( !IsComplete() )
				{
					yield return new WaitForSeconds(1f);
					// Rotates the queue so a new card becomes active; this is skipped after the
					// last word.
					yield return _controller.Next();
				}
				cardIndex++;
			}

		}


		public IEnumerator SolveObject(InteractiveObject obj)
		{
			yield return SolveObjectBigMicNoBaloon(obj);
		}


		IEnumerator SolveObjectBigMicNoBaloon(InteractiveObject obj)
		{
			_mic = _controller.CreateAndPositionMic();
			var recognition = new WaitAudioRecognition(_mic, obj.ASRGrammar, true);
			yield return recognition;
			if ( recognition.MicrophoneRecordError) // Запись не состоялась
			{
				Destroy(_mic.gameObject);
				_lastRecognitionSuccess = false;
			}
			else
			{
				int time = recognition.RecordingTime;
				bool success;
				int points;
				int stars;
				// Fills success, points and stars from the recognised result and recording time.
				ApplyRecognitionResultToObject(obj, recognition.Current, time, out success, out points, out stars, recognition.RecognizedFileURL);
				_lastRecognitionSuccess = success;
				//Случай когда пользователь назвал не то слово.
				//Надо показать реакцию лисы и дать заново сказать слово.
				Destroy(_mic.gameObject);
				yield return StandartObjectFinished(obj, stars, points);
				// The score is stored only after the finishing coroutine completes, and never when
				// the recording failed.
				SetScoreOnWord(obj.WordID, stars, points);
			}
		}

		IEnumerator StandartObjectFinished(InteractiveObject obj, int stars, int points)
		{
			// The branch follows the stored result for the word ID, not the success value computed
			// by the caller.
			bool success = GetSuccessOnWord(obj.WordID);
			string phrase = (success ? "Success" : "Fail");
			float delay = 0f;
			ParticleEffectStates state = (success ? ParticleEffectStates.STARRING : ParticleEffectStates.STARRING_FAIL);

			// Both success paths wait for the success sound and start the result animation. They
			// then wait 1 s without an animator, or the win animation's length with one.
			// ApplyDoneObjectBhv is started as a separate coroutine and is not awaited.
			if ( success )
			{
				if ( obj.AnimatorComponent == null )
				{
					yield return LessonSoundHelper.WaitObjectSuccessSound(obj);

					StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.GameObject.transform.position, points));
					obj.EffectController.SetEffectStateWithDelay(state, delay);
					yield return new WaitForSeconds(1f);
					
					obj.InvokeAfterAction();
					StartCoroutine( ApplyDoneObjectBhv(obj, delay, success) );

					FoxController.Instance.SayStateDependentPhrase(phrase);
				}
				else
				{
					yield return LessonSoundHelper.WaitObjectSuccessSound(obj);
					float animTime = obj.GetWinAnimationTime();
					obj.PlayWinAnimation();
					StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.GameObject.transform.position, points));
					obj.EffectController.SetEffectStateWithDelay(state, delay);
					yield return new WaitForSeconds(animTime);
					obj.InvokeAfterAction();
					StartCoroutine( ApplyDoneObjectBhv(obj, delay, success) );

					FoxController.Instance.SayStateDependentPhrase(phrase);
				}
			}
			else
			{
				// Failure waits for nothing: the effect, after-action, fail sound and fox phrase
				// all fire in the same frame.
				obj.EffectController.SetEffectStateWithDelay(state, delay);
				obj.InvokeAfterAction();
				LessonSoundHelper.PlayObjectFailSound();
				FoxController.Instance.SayStateDependentPhrase(phrase);
			}
		}

		protected override void LocalClear()
		{
			base.LocalClear();
			// Unity's bool check is false for a destroyed object, so a mic already destroyed after
			// recognition is skipped.
			if ( _mic )
				Destroy(_mic.gameObject);
			Destroy(_controller.gameObject);
		}
	}
}
