/*
 * Runs a memory pairs mini-game. Each round takes the next word from a shuffled copy of the lesson
 * objects. The controller demonstrates that word's card with its sound and the fox's speech
 * balloon, then hides the cards, and the player must flip two cards of that word. PrepareObjects
 * must run before MainCoroutine, because it creates the controller and the shuffled list that
 * MainCoroutine uses. A wrong flip turns the cards back over, and after the controller's set
 * number of misses the cards are shown again and the word is repeated. The PlayerAway flag is
 * shared with the controller and is set while the game waits for a tap.
 */
using DorneRen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
  public class LessonMatchPairs : LessonMiniGame
  {
    /// <summary>
    /// Seconds between laying out the round's cards and starting the target card's demonstration.
    /// </summary>
    private const float PAUSE_BEFORE_NEXT_ROUND_CARDS_SHOW = 0.7f;

    private MatchPairsController _controller;
    /// <summary>
    /// The card that already matched the current target in this round. It is null until the first
    /// correct flip, and it is cleared on a miss and after the shuffle that starts the next round.
    /// </summary>
    private MatchPairsCard _firstClickedCard;
    /// <summary>
    /// Targets still to play, removed from the front one per round.
    /// </summary>
    private List<InteractiveObject> _shuffledGameElements;
    private Coroutine _idleCoroutine;
    private Coroutine _foxSayIdleCoroutine;
    private bool _idleActive;
    private InteractiveObject _iobjectToFind;
    /// <summary>
    /// Write-only. It copies the value into the controller and into the flag that
    /// FoxTaskRepeatOnIdle polls, so the two always agree.
    /// </summary>
    private bool PlayerAway
    {
      set
      {
        _controller.PlayerAway = value;
        _idleActive = value;
      }
    }

    /// <summary>
    /// Any content type other than Words or Phrases throws ArgumentException.
    /// </summary>
    public override string IntMode
    {
      get
      {
        switch (_lessonContentType)
        {
          case LessonContentType.Words: return "match_pairs";
          case LessonContentType.Phrases: return "match_pairs_cm";
          default: throw new ArgumentException();
        }
      }
    }

    /// <summary>
    /// Ends at once. The intro phrase is spoken in MainCoroutine instead, after the first round's
    /// cards are spawned.
    /// </summary>
    protected override IEnumerator PlayIntroPhrase()
    {
      yield break;
    }

    protected override void PrepareObjects()
    {
      base.PrepareObjects();
      GameObject controllerPrefab = Resources.Load<GameObject>("MiniGames/match_pairs_root");
      GameObject controllerObject = Instantiate(controllerPrefab);
      _controller = controllerObject.GetComponentInChildren<MatchPairsController>();

      var listObjects = new List<InteractiveObject>(_instantiatedObjects);
      _controller.AssignCards(listObjects);
      // Ordering by a random key from 0 to 99 shuffles the copy. Items that draw equal keys keep
      // their relative order, because OrderBy is stable.
      _shuffledGameElements = listObjects.OrderBy(item => UnityEngine.Random.Range(0, 100)).ToList();
      var camera = controllerObject.GetComponentInChildren<Camera>(true);
      camera.tag = "MainCamera";
      // The mask has only the mini_game layer bit set, so the camera draws, and EasyTouch picks,
      // 3D objects on that layer alone.
      int layerValue = 1 << LayerMask.NameToLayer("mini_game");
      camera.cullingMask = layerValue;
      _eCam = new ECamera(camera, false);
      EasyTouch.instance.touchCameras.Add(_eCam);
      EasyTouch.instance.pickableLayers3D = layerValue;
      _controller.gameObject.SetActive(true);
      _controller.EasyMode = true;
    }

    protected override IEnumerator MainCoroutine()
    {
      yield return _controller.WaitCardsAppear();
      InteractiveObject elementToFind = null;
      bool startNextRound = true;
      bool firstRound = true;
      PlayerAway = false;
      bool wrong = false;
      // The card idle animation runs for the whole game and is stopped in LocalClear.
      _idleCoroutine = StartCoroutine(_controller.CardsPlayIdle());
      // Misses against the current target. It resets at each new round and on each correct flip.
      int failsCount = 0;

      while (!IsComplete())
      {
        if (startNextRound)
        {
          failsCount = 0;
          startNextRound = false;
          // IsComplete must turn true before this list is empty, since each round reads index 0.
          elementToFind = _shuffledGameElements[0];
          _shuffledGameElements.RemoveAt(0);

          // Only the first round spawns cards; later rounds update the existing deck for the new
          // target.
          if (firstRound)
          {
            _controller.SpawnCardsOnDeck(elementToFind);
            if (!string.IsNullOrEmpty(_introPhrase))
            {
              yield return new WaitFoxSay(_introPhrase);
            }
          }
          else
          {
            _controller.UpdateCardsOnDeck(elementToFind);
          }

          yield return new WaitForSeconds(PAUSE_BEFORE_NEXT_ROUND_CARDS_SHOW);
          _iobjectToFind = elementToFind;
          // The elapsed time covers the demonstration, the word audio, the balloon and both
          // one-second pauses, and it is passed to WaitCardsHide below.
          float startTime = Time.time;
          yield return _controller.StartCardDemonstration(elementToFind.WordID);
          yield return new WaitForAudio(_iobjectToFind.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
          yield return FoxController.Instance.ShowSpeechBalloon(_iobjectToFind.Title);
          yield return new WaitForSeconds(1f);
          yield return _controller.EndCardDemonstration(elementToFind.WordID);
          yield return new WaitForSeconds(1f);
          yield return ShowCardsToRemember(firstRound);
          yield return _controller.WaitCardsHide(Time.time - startTime);
          firstRound = false;
        }

        // From here until a click arrives, the player counts as away.
        PlayerAway = true;

        // A miss hides the balloon, so it is shown again here. After a miss, the target word is
        // also replayed first.
        if (!FoxController.Instance.SpeechBalloonIsShown)
        {
          if (wrong)
          {
            yield return new WaitForAudio(_iobjectToFind.WordSound,
                                          SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
          }
          yield return FoxController.Instance.ShowSpeechBalloon(_iobjectToFind.Title);
        }

        yield return _controller.WaitCardsClick();
        PlayerAway = false;

        var card = _controller.LastClickedCard;

        // Tapping the card that already matched plays the wrong-tap sound and waits for another
        // click. It does not count as a miss.
        if (card == _firstClickedCard)
        {
          _controller.PlayWrongTapSound();
          continue;
        }

        _controller.PlayTapSound();
        wrong = false;
        yield return card.RotateTowards(true);
        var obj = _controller.LastClickedObject;

        // A wrong card replaces the balloon with the tapped object's title before that object's
        // word plays.
        if (_controller.LastClickedObject != elementToFind)
        {
          yield return FoxController.Instance.HideSpeechBalloon();
          yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);
        }

        yield return new WaitForAudio(obj.WordSound,
                                      SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);

        if (_controller.LastClickedObject == elementToFind)
        {
          // Only the first correct card is remembered. A second, different correct card completes
          // the pair below.
          if (_firstClickedCard == null)
          {
            _firstClickedCard = card;
          }

          failsCount = 0;
          yield return card.WaitShowCorrect(_controller.CenterPoint);
        }
        else
        {
          yield return card.WaitShowWrong(_controller.CenterPoint);
          wrong = true;
        }

        // A miss turns back both the remembered correct card and the tapped card, so the pair must
        // be found again from scratch.
        if (wrong)
        {
          LessonSoundHelper.PlayObjectFailSound();
          yield return WaitFoxSay.CreateStateDependent("Fail");

          if (_firstClickedCard != null)
          {
            yield return _firstClickedCard.RotateBackwards(true);
            _firstClickedCard = null;
          }

          yield return card.RotateBackwards(true);
          failsCount++;
          yield return FoxController.Instance.HideSpeechBalloon();

          // Example: with FailsBeforeTutorial at 3, the third miss shows the cards again, repeats
          // the title and word, then hides the cards using the elapsed time. The counter then
          // restarts at 0.
          if (failsCount == _controller.FailsBeforeTutorial)
          {
            failsCount = 0;
            float startTime = Time.time;
            yield return ShowCardsToRemember(sayTutorialPhrase: true);

            if (FoxController.Instance.SpeechBalloonIsShown)
            {
              yield return FoxController.Instance.HideSpeechBalloon();
            }

            yield return
              FoxController.Instance.ShowSpeechBalloon(_iobjectToFind.Title);

            yield return new WaitForAudio(_iobjectToFind.WordSound,
                                          SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);

            yield return _controller.WaitCardsHide(Time.time - startTime);
          }

          // After a miss the controller goes back to easy mode. It leaves easy mode only when a
          // pair is completed.
          _controller.EasyMode = true;
        }
        else if (_firstClickedCard != null && card != _firstClickedCard)
        {
          if (FoxController.Instance.SpeechBalloonIsShown)
          {
            yield return FoxController.Instance.HideSpeechBalloon();
          }

          yield return WaitFoxSay.CreateStateDependent("Success");

          SetSuccessOnWord(obj.WordID, true);
          SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
          var asrRes = ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);
          _attemptData.Add(new AttemptData(obj.WordID,
                                           obj.ASRGrammar,
                                           100,
                                           asrRes));
          StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, card.ParticlePosition, MaxPointsPerWord, 0, true));

          _controller.EasyMode = false;
          startNextRound = true;
        }

        yield return new WaitForSeconds(0.4f);

        // Cards are shuffled only between rounds. The remembered card is cleared so the next round
        // starts with no match.
        if (startNextRound && !IsComplete())
        {
          yield return _controller.WaitCardsShuffle();
          _firstClickedCard = null;
        }
      }
    }

    /// <summary>
    /// The coroutines are stopped before the base clearing runs and before the controller object is
    /// destroyed.
    /// </summary>
    protected override void LocalClear()
    {
      StopAndClearCoroutine(ref _idleCoroutine);
      StopAndClearCoroutine(ref _foxSayIdleCoroutine);
      base.LocalClear();
      _controller.ClearObjects();
      Destroy(_controller.gameObject);
    }

    private IEnumerator ShowCardsToRemember(bool sayTutorialPhrase)
    {
      yield return _controller.WaitCardsShow();
    }

    /// <summary>
    /// Stops a running coroutine and nulls the reference, so a second call, or a call on a
    /// coroutine never started, does nothing.
    /// </summary>
    private void StopAndClearCoroutine(ref Coroutine coroutine)
    {
      if (coroutine != null)
      {
        StopCoroutine(coroutine);
        coroutine = null;
      }
    }

    /// <summary>
    /// Repeats the task while the player is idle. Once _idleActive has stayed true for
    /// TimeBeforeTaskRepeat seconds, the fox asks WhereIs and the target word plays. If the flag
    /// drops during the wait, the timer starts over the next time the flag is set.
    /// </summary>
    private IEnumerator FoxTaskRepeatOnIdle()
    {
      while (true)
      {
        if (!_idleActive)
        {
          yield return true;
          continue;
        }

        float startTime = Time.time;

        while (_idleActive && (Time.time - startTime) < _controller.TimeBeforeTaskRepeat)
        {
          yield return true;
        }

        if (!_idleActive)
        {
          continue;
        }

        yield return new WaitFoxSay("WhereIs");
        yield return new WaitForAudio(_iobjectToFind.WordSound,
                                      SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
      }
    }
  }
}
