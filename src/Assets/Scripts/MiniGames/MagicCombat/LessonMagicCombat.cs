/*
 * Runs the magic-combat mini-game as a speaking contest. For each lesson word the fox says it in a
 * zoom view, the child's speech is recognized and scored, and the controller plays a success, a
 * fail, or a move to the next word. SolveObject makes one attempt and leaves its outcome in
 * _lastRecognitionSuccess and _lastRecognitionScore, which MainCoroutine reads right after. The
 * zoomer is kept between attempts and destroyed once a result is applied or the microphone fails.
 * The game ends with a win or lose scene chosen from the prepared lesson result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Preschool.Zoomer;
using Preschool.Utils.EndlessEnumerator;
using Dramevio.Common.Localization;
using DorneRen;

namespace Dramevio.PreSchool
{
	public class LessonMagicCombat : LessonMiniGame
	{
        /// <summary>
        /// Passed to the controller's intro so that the intro can be skipped.
        /// </summary>
        [SerializeField] private bool _skipIntro;
        
		private MagicCombatController _controller;
		private Zoomer _zoomer;
		/// <summary>
		/// Recognizer for the current attempt; its score, recording time and file address feed the
		/// result.
		/// </summary>
		private WaitAudioRecognition _recognitionWaiter;
		private bool _lastRecognitionSuccess;
		private float _lastRecognitionScore;

		public override string IntMode
		{
			get
			{
				return string.Empty;
			}
		}

		protected override void PrepareObjects()
		{
			base.PrepareObjects();

			GameObject prefab = Resources.Load<GameObject>("MiniGames/magic_combat_root");
			GameObject root = Instantiate(prefab);

			_controller = root.GetComponentInChildren<MagicCombatController>();

			Camera camera = root.GetComponentInChildren<Camera>(true);
			camera.tag = "MainCamera";
			// Set camera layer to mini_game only
			int layer = 1 << LayerMask.NameToLayer("mini_game");
			camera.cullingMask = layer;
			_eCam = new ECamera(camera);
			EasyTouch.instance.touchCameras.Add(_eCam);
			EasyTouch.instance.pickableLayers3D = layer;

			_controller.gameObject.SetActive(true);
		}

		protected override IEnumerator MainCoroutine()
		{
			_controller.Init(_instantiatedObjects.Count);

			int objNum = 0;

			yield return _controller.PlayIntro(_skipIntro);
			_controller.DisableIntroAnimator();

			while (!IsComplete())
			{
				yield return _controller.WaitForInteraction();
				// objNum moves forward only on success or when the word has been marked done after
				// a fail, so a plain fail retries the same word.
				yield return SolveObject(_instantiatedObjects[objNum]);

				if (_lastRecognitionSuccess)
				{
					objNum++;

					// Graded from the raw score of the last attempt.
					ASRResult asrResult = ASRResultUtils.GetASRResult(_lastRecognitionScore, CutoffScores, ASRDifficulty);

					// FAIR and GOOD play the normal success; any other grade plays the excellent
					// one.
					if (asrResult == ASRResult.FAIR || asrResult == ASRResult.GOOD)
					{
						yield return _controller.PlaySuccessNormal();
					}
					else
					{
						yield return _controller.PlaySuccessExcellent();
					}

					// No move animation plays after the last word.
					if (objNum < _instantiatedObjects.Count)
					{
						yield return _controller.PlayMoveToNextWord();
					}
				}
				else
				{
					// A failed word that is already marked done is skipped, and the last such word
					// gets no move animation.
					if (_instantiatedObjects[objNum].IsDone)
					{
						objNum++;
						if (objNum < _instantiatedObjects.Count)
						{
							yield return _controller.FailAndMoveToNextWord();
						}
					}
					else
					{
						yield return _controller.PlayFail();
					}
				}
			}

            // Passed decides which ending scene plays.
            LessonResult result = GetPreparedResult();

			if (result.Passed)
			{
				yield return _controller.ShowGameWin();
			}
			else
			{
				yield return _controller.ShowGameLose();
			}
		}

		public IEnumerator SolveObject(InteractiveObject obj)
		{
			yield return SolveObjectZoomer(obj);
		}

		private IEnumerator SolveObjectZoomer(InteractiveObject obj)
		{
			// A zoomer is created on the first attempt or after the previous one was destroyed.
			// Otherwise the existing one gets the object as it is, without the billboard stripping
			// done in SetZoomerContents.
			if (_zoomer == null)
			{
				_zoomer = CreateZoomer(obj);
			}
			else
			{
				_zoomer.SetContents(obj.GameObject, true);
			}

			if (!FoxController.Instance.IsFoxInZoom)
			{
				FoxController.Instance.MoveToZoom(SpeechBalloon.Style.ZoomLeft);
			}

			yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, obj.WordSound);
			yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
			yield return FoxController.Instance.HideSpeechBalloon();

			// The second hide is only a guard in case the balloon is still showing.
			if (FoxController.Instance.SpeechBalloonIsShown)
			{
				yield return FoxController.Instance.HideSpeechBalloon();
			}

			// The microphone view from ShowMic is handed to the recognizer together with the
			// word's grammar.
			_recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(), obj.ASRGrammar, true);
			yield return _recognitionWaiter;

			// A cancelled recognition keeps the zoomer for the next attempt and leaves the word's
			// score untouched.
			if (_recognitionWaiter.Cancelled)
			{
				_lastRecognitionSuccess = false;
				yield break;
			}
			else if (_recognitionWaiter.MicrophoneRecordError)
			{
				// A microphone error also fails the attempt but discards the zoomer, so the next
				// attempt builds a new one.
				_lastRecognitionSuccess = false;
				Destroy(_zoomer.gameObject);
				_zoomer = null;
				yield break;
			}
			_zoomer.ShowNothing();

			int time = _recognitionWaiter.RecordingTime;
			bool success;
			int points;
			int stars;
			// Fills success, points and stars from the recognition score and recording time; the
			// stars and points then become the word's score.
			ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);
			SetScoreOnWord(obj.WordID, stars, points);
			_lastRecognitionScore = _recognitionWaiter.Current;

			// Animated objects celebrate inside the zoomer for 2 s before it is destroyed; other
			// objects get only a sound and a 0.4 s pause.
			if (obj.AnimatorComponent != null)
			{
				if (success)
				{
					_zoomer.SetContentAnimationTrigger("win");
					LessonSoundHelper.PlayObjectSuccessSound(obj);
					yield return new WaitForSeconds(2f);
				}

				Destroy(_zoomer.gameObject);
				_zoomer = null;
				string phrase = success ? "Success" : "Fail";
				FoxController.Instance.SayStateDependentPhrase(phrase);
				// Done objects get the star animation and their after-action, and the done
				// behavior is awaited with a 0.6 delay.
				if (obj.IsDone)
				{
					StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _controller.PlayerCharacterPosition, points));
					obj.InvokeAfterAction();

					if (!success)
					{
						LessonSoundHelper.PlayObjectFailSound();
					}

					yield return ApplyDoneObjectBhv(obj, 0.6f, success);
				}
				else
				{
					// An object that is not yet done gets fail feedback and a 1 s pause before the
					// next try.
					LessonSoundHelper.PlayObjectFailSound();
					LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
					yield return new WaitForSeconds(1f);
				}
			}
			else
			{
				Destroy(_zoomer.gameObject);
				_zoomer = null;
				string phrase = success ? "Success" : "Fail";

				if (success)
				{
					LessonSoundHelper.PlayObjectSuccessSound(obj);
					yield return new WaitForSeconds(0.4f);
				}

				FoxController.Instance.SayStateDependentPhrase(phrase);
				if (obj.IsDone)
				{
					// Without an animator, the effect state shows success or fail at once, and the
					// done behavior runs in parallel with a 1 delay instead of being awaited.
					float delay = 0f;
					ParticleEffectStates state = success ? ParticleEffectStates.IN_PROGRESS : ParticleEffectStates.IN_PROGRESS_FAIL;
					obj.EffectController.SetEffectStateWithDelay(state, delay);

					if (!success)
					{
						LessonSoundHelper.PlayObjectFailSound();
					}

					StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _controller.PlayerCharacterPosition, points));
					StartCoroutine(ApplyDoneObjectBhv(obj, 1f, success));
				}
				else
				{
					LessonSoundHelper.PlayObjectFailSound();
					yield return new WaitForSeconds(1f);
				}
			}

			// Set only after a completed attempt; the two early exits set it to false themselves.
			_lastRecognitionSuccess = success;
			yield return new WaitForSeconds(0.4f);
		}

		private Zoomer CreateZoomer(InteractiveObject obj)
		{
			Zoomer zoomer = Zoomer.CreateInstance();
			SetZoomerContents(zoomer, obj.GameObject);
			// Letters keep the zoomer's title, the listed word types clear it, and unknown types
			// only log.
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

		private void SetZoomerContents(Zoomer zoomer, GameObject contents)
		{
			// Billboards are stripped from a copy with DestroyImmediate so they are gone before
			// the copy reaches the zoomer. The copy is then queued for destruction, and the source
			// object is left untouched.
			Billboard[] billboards = contents.GetComponentsInChildren<Billboard>();
			if (billboards.Length > 0)
			{
				GameObject copy = Instantiate(contents);
				foreach (Billboard billboard in copy.GetComponentsInChildren<Billboard>())
				{
					DestroyImmediate(billboard);
				}

				zoomer.SetContents(copy);
				Destroy(copy);
			}
			else
			{
				zoomer.SetContents(contents);
			}
		}

		protected IEnumerator WaitForPhraseWithBaloon(string phrase)
		{
			// A null or empty phrase name does nothing.
			if (!string.IsNullOrEmpty(phrase))
			{
				var phraseSet = FoxPhrasesDictionary.Instance[phrase];
				// Takes the next entry of the named set. A balloon is shown only if the entry has
				// a localization key, which is looked up in the talkingPets table.
				var current = phraseSet.GetNext();
				bool showBaloon = !string.IsNullOrEmpty(current.LocalizationKey);
				if (showBaloon)
				{
					yield return FoxController.Instance.ShowSpeechBalloon(LocalizationManager.GetString("talkingPets", current.LocalizationKey), null);
				}
				// The fox then says the phrase by name, and the balloon is hidden only if it is
				// still showing.
				yield return new WaitFoxSay(phrase);
				if (showBaloon && FoxController.Instance.SpeechBalloonIsShown)
				{
					yield return FoxController.Instance.HideSpeechBalloon();
				}
			}
		}
	}
}
