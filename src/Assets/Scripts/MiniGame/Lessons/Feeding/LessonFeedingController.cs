/*
 * Runs the drag-to-feed loop between the hands, the dragged food and the panda. StartFeeding
 * subscribes the EasyTouch drag handlers, so it must run before WaitForEat; otherwise WaitForEat
 * waits forever for _isEat. WaitForEat puts clones of the offered objects into the hands and
 * yields until OnDragEnd records an eat. OnDragStrart grabs the food, makes Following track it and
 * opens the mouth; OnDragEnd closes the mouth and either sets LastEatedFood with a reaction or
 * sends the food back. A single _timerToEmotion coroutine replays a waiting emotion on a delay.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
  public class LessonFeedingController : MonoBehaviour
  {
    public enum FoodPreset
    {
      Small,
      Medium,
      Large
    }

    [SerializeField]
    private Following _following;
    [SerializeField]
    private FeedingLessonPandaController _pandaController;
    [SerializeField]
    private FeedingLessonHandsController _handsController;

    [SerializeField]
    private float _delayBeforeStart = 1f;

    [SerializeField]
    private List<Camera> _camerasForAdd;

    /// <summary>
    /// First delay before Hungry after a failed feed, and the repeat delay of FollowMeal while
    /// dragging; SetIdelWithoutWaitingFood raises it to float.MaxValue.
    /// </summary>
    private float _timeToGiveMeal = 3f;

    public PickedFood LastEatedFood { get; private set; }
    public FeedingLessonPandaController PandaController { get { return _pandaController; } }

    /// <summary>
    /// _isEat is set by OnDragEnd on a successful eat and consumed by WaitForEat. _isFollowing
    /// marks a grab in progress, so OnDragEnd ignores drags that never picked up food.
    /// </summary>
    private bool _isEat;
    private bool _isFollowing;

    private const float TIME_TO_HUNGRY_AFTER_EAT = 10;
    private const float TIME_TO_HUNGRY = 10;

    private Coroutine _timerToEmotion;

    public enum Reactions
    {
      StrongDislike,
      Dislike,
      Like,
      StrongLike
    }

    public enum WaitingType
    {
      Hungry,
      FollowDecline,
      FollowMeal,
      FollowLikeMeal,
      FollowDislike
    }

    private InteractiveObject _successFood;
    private const float FAREWELL_ANIM_TIME = 2.133f;

    /// <summary>
    /// Unsubscribing here pairs with the subscription in StartFeeding, so a later StartFeeding does
    /// not add the handlers twice.
    /// </summary>
    private void OnDisable()
    {
      StopAllCoroutines();

      _isEat = false;
      _isFollowing = false;
      _successFood = null;
      _timerToEmotion = null;
      LastEatedFood = null;

      EasyTouch.On_DragStart -= OnDragStrart;
      EasyTouch.On_DragEnd -= OnDragEnd;
    }

    public IEnumerator StartFeeding()
    {
      yield return new WaitForSeconds(_delayBeforeStart);

      // On wide screens, the hands root moves 0.2 to the left in local space.
      if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.Wide)
      {
        _handsController.transform.localPosition = new Vector3(-0.2f, 0f, 0f);
      }

      ClearHands();
      _following.LookAtFriedge();
      _pandaController.Welcome();

      if (_camerasForAdd != null)
      {
        foreach (var camera in _camerasForAdd)
        {
          EasyTouch.AddCamera(camera, false);
        }
      }

      EasyTouch.On_DragStart += OnDragStrart;
      EasyTouch.On_DragEnd += OnDragEnd;
    }

    /// <summary>
    /// availableObjects.Count must not exceed the number of hands, because clone i goes to hand i.
    /// The originals are deactivated and only the clones are dragged. The eaten clone is destroyed
    /// in OnDragEnd, and the rest are removed by ClearHands 5 s after the eat. succesFood affects
    /// only GetReaction.
    /// </summary>
    public IEnumerator WaitForEat(List<InteractiveObject> availableObjects, InteractiveObject succesFood = null)
    {
      _successFood = succesFood;
      for (int i = 0; i < availableObjects.Count; i++)
      {
        GameObject go = Instantiate(availableObjects[i].GameObject);
        go.transform.SetParent(_handsController.Hands[i].FoodRootGO);
        go.transform.localPosition = Vector3.zero;

        availableObjects[i].GameObject.SetActive(false);

        go.SetActive(true);
      }

      _handsController.ShowAllHands();

      // Polled once per frame; _isEat becomes true only in OnDragEnd.
      while (!_isEat)
      {
        yield return null;
      }

      _isEat = false;
      _handsController.HideAllHands();
      yield return new WaitForSeconds(5);
      ClearHands();
    }

    /// <summary>
    /// After this, a failed feed never reaches Hungry, and FollowMeal during a drag fires once
    /// after 10 s without repeating. The Hungry loop after a successful eat is unaffected.
    /// </summary>
    public void SetIdelWithoutWaitingFood()
    {
      _timeToGiveMeal = float.MaxValue;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during the loop and
    /// every child is removed.
    /// </summary>
    private void ClearHands()
    {
      foreach (var hand in _handsController.Hands)
      {
        for (int i = 0; i < hand.FoodRootGO.childCount; i++)
        {
          Destroy(hand.FoodRootGO.GetChild(i).gameObject);
        }
      }
    }

    /// <summary>
    /// Ignores gestures without a picked object and gestures made while input is blocked.
    /// GetComponentInParent lets a hit on a child collider find its food.
    /// </summary>
    private void OnDragStrart(Gesture gest)
    {
      if (gest != null && gest.pickedObject != null && !App.Instance.InputBlocker.IsBlocked)
      {
        PickedFood pickedFood = gest.pickedObject.GetComponentInParent<PickedFood>();
        if (pickedFood)
        {
          WaitingType reaction = WaitingType.FollowMeal;
          // The first FollowMeal plays after TIME_TO_HUNGRY (10 s), then every _timeToGiveMeal (3
          // s) until the drag ends.
          StartWaitingEmotion(TIME_TO_HUNGRY, _timeToGiveMeal, reaction);
          GrabObject(pickedFood);
        }
      }
    }

    /// <summary>
    /// Detaches the food from its hand, starts Following on it and opens the mouth. Child colliders
    /// are disabled, and the rigidbody's gravity and velocities are cleared, so physics does not
    /// move the food while it is dragged.
    /// </summary>
    private void GrabObject(PickedFood obj)
    {
      obj.transform.parent = null;

      _following.StartFollow(obj.transform);
      _isFollowing = true;
      _pandaController.OpenMouth();

      var picedObj = obj.GetComponent<PickedFood>();
      if (picedObj)
      {
        picedObj.Grab();
      }

      var colliders = obj.GetComponentsInChildren<Collider>();
      foreach (var collider in colliders)
      {
        if (collider)
          collider.enabled = false;
      }

      var rb = obj.GetComponent<Rigidbody>();
      if (rb)
      {
        rb.useGravity = false;
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;
      }

      var oldPos = obj.transform.position;
      obj.transform.position = new Vector3(oldPos.x, oldPos.y, oldPos.z);
    }

    /// <summary>
    /// The mouth closes on every drag end that follows a grab. Food near the true mouth while the
    /// panda is in a ready state is eaten if FoodsSettings knows its type, and refused and returned
    /// if not. Food released anywhere else simply comes back. Both failure paths start Hungry after
    /// _timeToGiveMeal, repeating every 10 s.
    /// </summary>
    private void OnDragEnd(Gesture gest)
    {
      if (_isFollowing)
      {
        StopWaitingEmotion();

        var pickedObject = _following.EndFollow();
        _isFollowing = false;

        var isEat = _pandaController.CloseMouth();

        if (pickedObject)
        {
          PickedFood food = pickedObject.GetComponent<PickedFood>();

          if (isEat && _pandaController.IsUnlockingForEat)
          {
            if (FoodsSettings.Instance.IsExist(food.FoodType))
            {
              _isEat = true;
              // LastEatedFood must be set before GetReaction, which compares against its type.
              LastEatedFood = food;
              Reactions reaction = GetReaction();
              // Set before the reaction so that later panda SpawnParticles calls use this food's
              // colors.
              _pandaController.CurrentGradient = food.ParticlesGradient;

              Destroy(pickedObject);
              StartWaitingEmotion(TIME_TO_HUNGRY, TIME_TO_HUNGRY, WaitingType.Hungry);

              ShowReaction(reaction);
            }
            else
            {
              _pandaController.Decline();
              StartWaitingEmotion(_timeToGiveMeal, TIME_TO_HUNGRY, WaitingType.Hungry);
              food.ComeBack();
            }
          }
          else
          {
            food.ComeBack();
            StartWaitingEmotion(_timeToGiveMeal, TIME_TO_HUNGRY, WaitingType.Hungry);
          }
        }
      }
      // Runs on every drag end, whether or not food was grabbed.
      _following.LookAtCentre();
    }

    /// <summary>
    /// No success food gives Like; a matching FoodType gives Like, and anything else gives Dislike.
    /// LessonFeeding and LessonFeedingListen call WaitForEat without a success food, so they get
    /// Like.
    /// </summary>
    private Reactions GetReaction()
    {
      if (_successFood == null)
        return Reactions.Like;

      PickedFood successPickedFood = _successFood.GameObject.GetComponent<PickedFood>();
      if (successPickedFood != null)
      {
        if (LastEatedFood.FoodType == successPickedFood.FoodType)
          return Reactions.Like;

        return Reactions.Dislike;
      }

      return Reactions.Dislike;
    }

    /// <summary>
    /// Stops any running timer first, so only one emotion loop runs at a time.
    /// </summary>
    private void StartWaitingEmotion(float startDelay, float loopDelay, WaitingType waitingType)
    {
      if (_timerToEmotion != null)
      {
        StopCoroutine(_timerToEmotion);
      }

      _timerToEmotion = StartCoroutine(WaitToEmotion(startDelay, loopDelay, waitingType));
    }

    public void StopWaitingEmotion()
    {
      if (_timerToEmotion != null)
      {
        StopCoroutine(_timerToEmotion);
      }
    }

    /// <summary>
    /// Loops until stopped by StopWaitingEmotion, StartWaitingEmotion or OnDisable. FollowDecline
    /// plays nothing, and FollowDislike falls through to Hungry.
    /// </summary>
    private IEnumerator WaitToEmotion(float startDelay, float loopDelay, WaitingType waitingType)
    {
      yield return new WaitForSeconds(startDelay);

      while (true)
      {
        switch (waitingType)
        {
          case WaitingType.Hungry:
            _pandaController.Hungry();
            break;
          case WaitingType.FollowDecline:
            break;
          case WaitingType.FollowMeal:
            _pandaController.FollowMeal();
            break;
          case WaitingType.FollowLikeMeal:
            _pandaController.FollowLikeMeal();
            break;
          default:
            _pandaController.Hungry();
            break;
        }

        yield return new WaitForSeconds(loopDelay);
      }
    }

    /// <summary>
    /// Maps each reaction to the panda's matching eat-with-emotion call; values outside the enum
    /// make the panda refuse.
    /// </summary>
    private void ShowReaction(Reactions reaction)
    {
      switch (reaction)
      {
        case Reactions.StrongDislike:
          _pandaController.EatStrongDislike();
          break;
        case Reactions.Dislike:
          _pandaController.EatDislike();
          break;
        case Reactions.Like:
          _pandaController.EatLike();
          break;
        case Reactions.StrongLike:
          _pandaController.EatStrongLike();
          break;
        default:
          _pandaController.Decline();
          break;
      }
    }

    private IEnumerator Wait(float time, System.Action onFire)
    {
      yield return new WaitForSeconds(time);
      if (onFire != null) onFire();
    }
  }
}
