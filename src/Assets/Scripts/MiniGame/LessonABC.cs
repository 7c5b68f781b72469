/*
 * Runs the missing-letter game. Each round takes the next lesson object's title, hides one random
 * letter behind a '?', and offers that letter among a few distractors that the player drags onto
 * the gap. Execute maps lesson difficulty to the number of letters on the stand, PrepareObjects
 * builds the game scene and its own camera, and MainCoroutine runs rounds until the base lesson
 * reports completion. A correct drop scores the word and moves to the next title, while a wrong
 * drop or a tap on the word replays feedback and keeps the same round. On the first round the
 * target letter is published so LessonABCTutorialStep can animate a drag hint from it to the gap
 * until the first correct drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Common.Localization;
using Dramevio.Common.Resources;
using Dramevio.PreSchool.Api;

namespace Dramevio.PreSchool
{
	/* Logic for "Missing letter" lesson with pet */
	public class LessonABC : LessonMiniGame
	{
				public override string IntMode { get { return "game_abc";} }
		/// <summary>
		/// Set on the first correct drop and never cleared; the tutorial step polls it to stop its
		/// hint.
		/// </summary>
		public bool FirstRoundComplete { get; private set; }

		public Transform QuestionTransform { get { return _controller.QuestionTransform; } }
		public bool AnyLetterPicked { get { return _controller.AnyLetterPicked; } }
		/// <summary>
		/// Assigned only in the first round, before the tutorial coroutine starts, because
		/// ExecuteTutorial reads it on its first step.
		/// </summary>
		public InteractableLetterWrapper TargetLetterInteractable { get; private set; }

		private ABCController _controller;
		private List<InteractiveObject> _interactiveObjects;
		/// <summary>
		/// Total letters on the stand, target included; Execute overwrites it from the lesson
		/// difficulty before handing control to base.Execute.
		/// </summary>
		private int _pickableLettersNum = 7;
		private bool _firstRound = true;

		/// <summary>
		/// Only these letters can be hidden or offered, so any other character in a title is never
		/// chosen.
		/// </summary>
		private readonly char[] vowels = new char[] { 'a', 'e', 'i', 'o', 'u' };
		private readonly char[] consonants = new char[] { 'b', 'c', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'm', 'n', 'p', 'q', 'r', 's', 't', 'v', 'w', 'x', 'y', 'z' };

		protected override IEnumerator PlayIntroPhrase()
		{
			yield break;
		}

		/// <summary>
		/// EASY and any unrecognised difficulty give 3 letters, MIDDLE gives 4 and HARD gives 5.
		/// </summary>
		public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
		{
			var lesson = App.Instance.MapModel.GetLesson(lessonScoringParams.ID);
			Debug.Log("difficulty " + lesson.Difficulty);

			switch (lesson.Difficulty)
			{
				case (int)Lesson.LessonDifficulty.EASY:
				_pickableLettersNum = 3;
				break;
				case (int)Lesson.LessonDifficulty.MIDDLE:
				_pickableLettersNum = 4;
				break;
				case (int)Lesson.LessonDifficulty.HARD:
				_pickableLettersNum = 5;
				break;
				default:
				_pickableLettersNum = 3;
				break;
			}
			base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
		}

		protected override void PrepareObjects()
		{
			base.PrepareObjects();
			_firstRound = true;
			var controlerRes = Resources.Load<GameObject>("MiniGames/abc_game_root");
			var controlerInst = UnityEngine.Object.Instantiate(controlerRes);
			_controller = controlerInst.GetComponentInChildren<ABCController>();

			// _interactiveObjects keeps the same order as _instantiatedObjects, so MainCoroutine
			// can use one index into both lists.
			var list = new List<InteractiveObject>(_instantiatedObjects);
			var words = new List<string>();
			_interactiveObjects = new List<InteractiveObject>();

			for (int i = 0; i < list.Count; i++)
			{
				var obj = list[i];
				words.Add(obj.Title);
				_interactiveObjects.Add(obj);
			}

			var cam = controlerInst.GetComponentInChildren<Camera>(true);
			cam.tag = "MainCamera";
			// The camera renders only the mini_game layer, and EasyTouch picks only on that layer,
			// so other 3D objects in the scene are ignored.
			int mask = 1 << LayerMask.NameToLayer("mini_game");
			cam.cullingMask = mask;

			_eCam = new ECamera(cam);
			EasyTouch.instance.touchCameras.Add(_eCam);

			EasyTouch.instance.pickableLayers3D = mask;
			_controller.Init();
			_controller.gameObject.SetActive(true);
			_controller.PlaceBackground(cam);
		}

		protected override IEnumerator MainCoroutine()
		{
			yield return _controller.PlayIntro();

			bool isRightLetterPicked = true;
			char letterToPlace = ' ';
			int wordIdiom = 0;
			InteractiveObject interactiveObject = null;
			// k is the number of distractors, split into k/2 consonants and the rest vowels. For
			// HARD, k = 4 gives 2 consonants and 2 vowels, plus the target, for 5 letters.
			int k = _pickableLettersNum - 1;

			while (!IsComplete())
			{
				// A new word is set up only after a correct drop; wrong drops and word taps come
				// back here with the same word and stand.
				if (isRightLetterPicked)
				{
					interactiveObject = _interactiveObjects[wordIdiom];
					var word = interactiveObject.Title.ToLower();
					var arr = word.ToCharArray();
					var randIdx = 0;
					letterToPlace = ' ';
					// Re-rolls the position until it lands on a listed letter, so spaces, digits
					// or punctuation in a title are never hidden.
					while (!this.consonants.Contains(letterToPlace) && !this.vowels.Contains(letterToPlace))
					{
						randIdx = UnityEngine.Random.Range(0, word.Length);
						letterToPlace = arr[randIdx];
					}
					arr[randIdx] = '?';

					var lettersOnStand = new List<char>();
					// Random sort keys shuffle the letters, and excluding every letter of the word
					// keeps the target out of the distractors. Take returns fewer letters when not
					// enough remain.
					var pickableConsonants = this.consonants.OrderBy(item => UnityEngine.Random.Range(0, 100)).Where(item =>
					{
						return !word.Contains(item);
					}).Take(k / 2).ToList();
					var pickableVowels = this.vowels.OrderBy(item => UnityEngine.Random.Range(0, 100)).Where(item =>
					{
						return !word.Contains(item);
					}).Take(k - k / 2).ToList();

					if (this.consonants.Contains(letterToPlace))
					{
						// Integer Random.Range excludes its upper bound, so the target never goes
						// after the last distractor of its group; it goes at 0 when the group is
						// empty.
						pickableConsonants.Insert(UnityEngine.Random.Range(0, pickableConsonants.Count), letterToPlace);
					}
					else
					{
						pickableVowels.Insert(UnityEngine.Random.Range(0, pickableVowels.Count), letterToPlace);
					}

					lettersOnStand.AddRange(pickableConsonants);
					lettersOnStand.AddRange(pickableVowels);

					App.Instance.SoundPlayer.PlaySound("sfx/abc_round");

					_controller.ShowObject(_instantiatedObjects[wordIdiom].GameObject);
					yield return new WaitForSeconds(0.6f);
					yield return _controller.MoveIconObject();
					yield return new WaitForSeconds(1f);
					yield return _controller.StartNextRound(arr, lettersOnStand.ToArray());

					// Input stays off while the fox introduces the word and the word sound plays.
					_controller.SetInteractable(false);

					if (_firstRound)
					{
						if (!string.IsNullOrEmpty(_introPhrase))
							yield return new WaitFoxSay(_introPhrase);
					}
					else
					{
						yield return new WaitFoxSay("Come_on_lets_do_it");
					}

					yield return FoxController.Instance.ShowSpeechBalloon(interactiveObject.Title);
					yield return new WaitForAudio(interactiveObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
					// Marks the round as awaiting an answer and advances wordIdiom, so the next
					// setup takes the next title.
					isRightLetterPicked = false;
					wordIdiom++;
					if (_firstRound)
					{
						// The tutorial then runs alongside this loop instead of blocking it.
						TargetLetterInteractable = _controller.GetPickableLetterTransformByChar(letterToPlace);
						StartCoroutine(LessonTutorialHelper.TryExecuteTutorial(_tutorial));
						_firstRound = false;
					}

					yield return FoxController.Instance.HideSpeechBalloon();
				}

				//wait player letter drop on basket
				yield return _controller.WaitPlayerInteraction();
				yield return new WaitForEndOfFrame();

				//if user tapped the word/sprite: play audio

				if (_controller.UserTappedOnWord)
				{
					// A tap on the word replays its sound and letter animation, then continue
					// skips the drop check and waits again.
					var audioClip = UnitySingleton<ResourceManager>.Instance.GetResourceValue<AudioClip>(interactiveObject.WordSound);
					FoxController.Instance.SayClip(audioClip);
					yield return _controller.LettersPlayWordSay();
					continue;
				}

				//letter dropped: do something
				if (_controller.LastDroppedLetter != null)
				{
					_controller.SetInteractable(false);
					var letter = _controller.LastDroppedLetter;
					if (letter.CharSymbol == letterToPlace)
					{
						// This also stops the tutorial hint loop.
						FirstRoundComplete = true;
						yield return _controller.PlayLetterWinAnimation();
						FoxController.Instance.SayStateDependentPhrase("Success");

						SetSuccessOnWord(interactiveObject.WordID, true);
						SetScoreOnWord(interactiveObject.WordID, 1, MaxPointsPerWord);

						//pass
						var asrResult = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
						_attemptData.Add(new AttemptData(interactiveObject.WordID, interactiveObject.ASRGrammar, 100, asrResult));
						// Not awaited, so the star animation plays over the success sequence.
						StartCoroutine(LessonVisualUtils.CreateResultAnimation(interactiveObject.BestStars,
							_controller.LastDroppedLetter.transform.position, MaxPointsPerWord));
						yield return _controller.PlaySuccess();
						yield return _controller.ClearField();
						if (IsComplete())
						{
							yield return _controller.PlayOutro();
						}
						// Makes the next pass set up a new word, unless IsComplete ends the loop
						// first.
						isRightLetterPicked = true;
					}
					else
					{
						// A wrong letter leaves isRightLetterPicked false, so the same masked word
						// and stand stay for another try.
						yield return _controller.PlayFail();
						yield return WaitFoxSay.CreateStateDependent("Fail");
						yield return new WaitFoxSay("Come_on_lets_do_it");
						yield return new WaitForAudio(interactiveObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);   
					}
				}
			}
		}

		protected override void LocalClear()
		{
			// The tutorial is finished before the controller that owns the letters it reads is
			// destroyed.
			LessonTutorialHelper.TryFinishTutorial(_tutorial);
			base.LocalClear();
			_controller.ClearObjects();
			UnityEngine.Object.Destroy(_controller.gameObject);
		}
	}

	public class LessonABCTutorialStep : LessonTutorialStep<LessonABC>
	{

		private GameObject _tutorialHint;
		private bool _foxWasInScene;
		private InteractableLetterWrapper _letterInteractable;
		private Vector3 _startPosition;
		private Vector3 _endPosition;


		public override IEnumerator ExecuteTutorial()
		{
			_letterInteractable = _owner.TargetLetterInteractable;
			// Start and end are the world-space centres of the target letter's and the gap's box
			// colliders, captured once.
			_startPosition = _letterInteractable.transform.TransformPoint(_letterInteractable.transform.GetComponent<BoxCollider>().center);
			_endPosition = _owner.QuestionTransform.TransformPoint(_owner.QuestionTransform.GetComponent<BoxCollider>().center);
			_tutorialHint = LocalUIObjects.Instance.CreateWidget<DragFinger>().gameObject;
			_tutorialHint.SetActive(false);

			bool letterWasActive = _letterInteractable.UserInteractionEnabled;

			// Runs once per frame until the first correct drop or an external finish. The hint
			// hides while any letter is held or while the target is not interactable, and
			// reappears when neither is true.
			while (!_owner.FirstRoundComplete && !_finished)
			{
				if (_owner.AnyLetterPicked)
				{
					_tutorialHint.SetActive(false);
					yield return true;
					continue;
				}

				if (!_finished)
				{
					if (letterWasActive && !_letterInteractable.UserInteractionEnabled)
					{
						OnTargetLetterBecomeNotInteractable();
						letterWasActive = false;
					}
				}

				if (!_finished && !_letterInteractable.UserInteractionEnabled)
				{
					yield return true;
					continue;
				}

				if (!_finished && !_tutorialHint.activeSelf)
				{
					ShowHint();
					letterWasActive = _letterInteractable.UserInteractionEnabled;
				}

				yield return true;
			}

			UnityEngine.Object.Destroy(_tutorialHint);
			_finished = true;
		}


		private void OnTargetLetterBecomeNotInteractable()
		{
			_tutorialHint.SetActive(false);
		}

		private void OnTargetLetterBecomeInteractable()
		{
			ShowHint();
		}

		private void ShowHint()
		{
			_tutorialHint.SetActive(true);
			// Restarts the finger animation from the letter to the gap each time the hint is shown
			// again.
			_tutorialHint.GetComponent<Dramevio.PreSchool.Widget.Finger.DragFingerAnimator>().Move(_startPosition, _endPosition, Dramevio.Core.Scene.Instance.Canvas);
		}
	}
}
