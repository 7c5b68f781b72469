/*
 * Listening variant of the feeding lesson. The scene-assigned controller is activated in
 * PrepareObjects and deactivated on reset. Each round offers up to three undone objects, waits for
 * one to be eaten, then treats the matching word as solved with full points and a score-100
 * attempt while the fox shows and plays the word. When all words are done, the waiting emotion
 * stops and the panda says farewell.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorneRen;

namespace Dramevio.PreSchool
{
  public class LessonFeedingListen : LessonMiniGame
  {
    [Header("LessonFeedingListen")]
    [SerializeField]
    private SoundPlayer.AudioType _audioType;

    [SerializeField]
    private LessonFeedingController _controller;

    public enum Mode
    {
      FeedMe,
      Listen,
    }

    public override string IntMode
    {
      get { return "panda_tap_listen"; }
    }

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
      yield return _controller.StartFeeding();

      while (!IsComplete())
      {
        List<InteractiveObject> objs = UnDoneObjects.ToList();
        // Keeps only the first three objects; for example, a list of five loses indexes 3 and 4.
        if (objs.Count > 3)
        {
          objs.RemoveRange(3, objs.Count - 3);
        }
        yield return _controller.WaitForEat(objs);
        yield return SolveObject(_controller.LastEatedFood);
      }

      _controller.StopWaitingEmotion();
      _controller.PandaController.SayFarewell();
    }

    /// <summary>
    /// Picks the first undone object with the eaten food type. If none matches, the step ends with
    /// nothing marked and the outer loop offers food again.
    /// </summary>
    public IEnumerator SolveObject(PickedFood lastEatedFood)
    {
      InteractiveObject selectedObj = null;
      foreach (var item in UnDoneObjects)
      {
        if (item.GameObject.GetComponent<PickedFood>().FoodType == lastEatedFood.FoodType)
        {
          selectedObj = item;
          break;
        }
      }

      if (selectedObj == null)
      {
        yield break;
      }

      selectedObj.InvokeBeforeAction();
      SetSuccessOnWord(selectedObj.WordID, true);

      selectedObj.BestStars = 1;
      int points = MaxPointsPerWord;
      selectedObj.BestPoints = points;

      // The score is fixed at 100, so every eaten word is logged as a successful attempt.
      ASRResult asrRes = ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);
      _attemptData.Add(new AttemptData(selectedObj.WordID, selectedObj.ASRGrammar, 100, asrRes, 0, true, ""));

      Debug.Log(selectedObj.Title);
      yield return FoxController.Instance.ShowSpeechBalloon(selectedObj.Title);

      var audioWaiter = new WaitForAudio(selectedObj.WordSound, _audioType);
      yield return audioWaiter;

      yield return FoxController.Instance.HideSpeechBalloon();

      // The result animation runs in parallel, and this step continues after 0.4 s.
      StartCoroutine(LessonVisualUtils.CreateResultAnimation(selectedObj.BestStars, new Vector3(0, 3, 0), MaxPointsPerWord, 0, true));
      yield return new WaitForSeconds(0.4f);

      if (_successObjectBhv != DoneObjectBhv.None)
      {
        yield return ApplyDoneObjectBhv(selectedObj, 0, true, true);
      }

      selectedObj.DisableAnimator();
      selectedObj.InvokeAfterAction();
    }

    protected override void ResetLessonStateAndElements()
    {
      base.ResetLessonStateAndElements();

      if (_controller != null)
      {
        _controller.gameObject.SetActive(false);
      }
    }
  }
}
