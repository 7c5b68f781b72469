/*
 * Runs the feeding lesson. PrepareObjects instantiates the feeding prefab from Resources and keeps
 * its LessonFeedingController. MainCoroutine starts the panda playlist, awaits StartFeeding, then
 * repeats rounds until IsComplete. In each round the fox asks, the panda is offered the first
 * three undone objects, and the undone object whose food type matches the eaten one is marked
 * successful.
 */
using Dramevio.PreSchool;
using Dramevio.Utils.Select;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
  public class LessonFeeding : LessonMiniGame
  {
    [Header("LessonFeeding")]
    [SerializeField]
    private Mode _mode;
    private LessonFeedingController _controller;
    private const string MINIGAME_PREFAB_PATH = "MiniGames/feeding_lesson_root";

    /// <summary>
    /// Both modes map to "feeding"; any other Mode value throws.
    /// </summary>
    public override string IntMode
    {
      get
      {
        switch (_mode)
        {
          case Mode.FeedMe:
            return "feeding";
          case Mode.Listen:
            return "feeding";
        }

        throw new System.NotImplementedException("Int mode not implemented");
      }
    }

    public enum Mode
    {
      FeedMe,
      Listen,
    }

    protected override void PrepareObjects()
    {
      base.PrepareObjects();

      // The prefab must contain a LessonFeedingController somewhere in its hierarchy, or
      // _controller stays null and MainCoroutine fails.
      var minigamePrefab = Resources.Load<GameObject>(MINIGAME_PREFAB_PATH);
      var feedingMiniGame = Instantiate(minigamePrefab);
      _controller = feedingMiniGame.GetComponentInChildren<LessonFeedingController>();
    }

    protected override IEnumerator MainCoroutine()
    {
      MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.PandaPlaylist);
      yield return _controller.StartFeeding();

      while (!IsComplete())
      {
        var selectedObject = SelectUtils.Select<InteractiveObject>(UnDoneObjects.ToList(), SelectUtils.Policy.Random);
        yield return SolveObject(selectedObject);
      }
    }

    public IEnumerator SolveObject(InteractiveObject selectedObject)
    {
      yield return new WaitFoxSay("WhereIs");
      yield return _controller.WaitForEat(UnDoneObjects.Take(3).ToList());
      // If no undone object shares the eaten food type, nothing is marked and the loop runs
      // another round.
      var eaten = UnDoneObjects.FirstOrDefault(obj => obj.GameObject.GetComponent<PickedFood>().FoodType == _controller.LastEatedFood.FoodType);
      if (eaten != null) SetSuccessOnWord(eaten.WordID, true);
    }

  }
}
