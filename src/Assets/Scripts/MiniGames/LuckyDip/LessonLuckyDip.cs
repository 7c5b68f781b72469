/*
 * Runs the lucky-dip mini-game. Each tap on an undone card reveals it, shows the word in the fox's
 * balloon, plays its sound, and scores the object as a full success. A background coroutine plays
 * idle animations on random undone cards while the game waits for a tap. That coroutine is stopped
 * after each tap and in LocalClear. The intro phrase is said by MainCoroutine after the cards have
 * spawned and played their start sequence, not by the base class.
 */
using System;
using System.Collections;
using UnityEngine;
using Dramevio.Utils.Collection;
using DorneRen;

namespace Dramevio.PreSchool
{
	public class LessonLuckyDip : LessonMiniGame
	{
		private LuckyDipController _controller;
		private Coroutine _animCoroutine;

		public override string IntMode
		{
			get
			{
				// The mode string depends on the content type; any type other than Words or
				// Phrases throws.
				switch (_lessonContentType)
				{
					case LessonContentType.Words:
						return "lucky_dip";
					case LessonContentType.Phrases:
						return "lucky_dip_cm";
					default:
						throw new ArgumentException();
				}
			}
		}

		protected override void PrepareObjects()
		{
			base.PrepareObjects();

			GameObject prefab = Resources.Load<GameObject>("MiniGames/lucky_dip_root");
			GameObject root = Instantiate(prefab);

			_controller = root.GetComponentInChildren<LuckyDipController>();
			_controller.AssignCards(_instantiatedObjects);
            

			// Camera preparations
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

		protected override IEnumerator PlayIntroPhrase()
		{
			// Left empty because MainCoroutine says the intro itself once the cards are out.
			yield break;
		}

		protected override IEnumerator MainCoroutine()
		{
			yield return _controller.WaitCardsSpawn();
			yield return StartAnimSequence();

			if (!string.IsNullOrEmpty(_introPhrase))
			{
				yield return new WaitFoxSay(_introPhrase);
			}

			while (!IsComplete())
			{
				_animCoroutine = StartCoroutine(AnimationCoroutine());
				yield return _controller.WaitCardsClick();
				// The idle loop runs only while waiting for a tap, so it cannot animate the card
				// being revealed.
				StopCoroutine(_animCoroutine);

				LuckyDeepCard card = _controller.LastClickedCard;
				InteractiveObject obj = _controller.LastClickedObject;

				// Tapping a card that is already revealed only plays the inactive reaction and the
				// wrong sound, and the loop waits again.
				if (obj.IsDone)
				{
					card.PlayInactiveTap();
					_controller.PlayWrongTapSound();
					continue;
				}

				_controller.PlayTapSound();
				yield return card.WaitShow(_controller.CenterPoint);
				SetSuccessOnWord(obj.WordID, true);
				SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
				// No speech is recognized in this game; a fixed score of 100 is graded and
				// recorded as the attempt.
				ASRResult asrRes = ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
				_attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true, string.Empty));
				yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, null);
				card.PlayVoice();

				var audioWaiter = new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
				yield return audioWaiter;

				// The star animation runs in parallel with the pauses below.
				StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, card.ParticlePosition, MaxPointsPerWord));
				yield return new WaitForSeconds(0.4f);
				yield return FoxController.Instance.HideSpeechBalloon();
				yield return new WaitForSeconds(0.4f);

				_controller.PlayCardBackOnTableSound();
				yield return card.WaitWin();
			}
		}

		private IEnumerator AnimationCoroutine()
		{
			// wait periodically; then play random not done card
			while (true)
			{
				// The idle gap is read from the controller on every pass.
				yield return new WaitForSeconds(_controller.GetCardsIdleTime());

				var cards = new System.Collections.Generic.List<LuckyDeepCard>();
				foreach (var obj in UnDoneObjects)
				{
					LuckyDeepCard card = _controller.GetObjectCard(obj);
					cards.Add(card);
				}
				// One undone card is picked at random for each idle animation.
				var rCard = cards.SelectRandom();
				rCard.PlayIdle();
			}
		}

		private IEnumerator StartAnimSequence()
		{
			foreach (var card in _controller.Cards)
			{
				card.PlayIdle();
				yield return new WaitForSeconds(_controller.StartCardsSequenceDelay);
			}
		}

		protected override void LocalClear()
		{
			// Stopped first so the idle loop cannot run after the controller is destroyed below.
			if (_animCoroutine != null)
			{
				StopCoroutine(_animCoroutine);
				_animCoroutine = null;
			}

			base.LocalClear();
			Destroy(_controller.gameObject);
		}
	}
}
