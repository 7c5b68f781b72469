/*
 * Drives the panda feeding scene for both feeding lessons. StartFeeding greets the child and
 * subscribes the EasyTouch drag handlers. WaitForEat puts clones of the given objects into the
 * hands and polls every frame until a drag ends with the food in the panda's mouth. A single
 * emotion coroutine, restarted through StartWaitingEmotion, keeps triggering idle animations, and
 * OnDisable stops it, unsubscribes the handlers and clears all per-lesson state.
 */
using Dramevio.Utils.Select;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
    public class LessonFeedingRepeatController : MonoBehaviour
    {
        public enum FoodPreset
        {
            Small,
            Medium,
            Large,
        }

        public enum Reactions
        {
            StrongDislike,
            Dislike,
            Like,
            StrongLike
        }

        private const float TIME_TO_HUNGRY_AFTER_EAT = 10;
        private const float TIME_TO_HUNGRY = 10;
        private const float FAREWELL_ANIM_TIME = 2.133f;

        [SerializeField] float _delayBeforeStart = 1f;
        [SerializeField] private Following _following;
        [SerializeField] FeedingLessonPandaController _pandaController;
        [SerializeField] FeedingLessonHandsController _handsController;

        [SerializeField] List<UnityEngine.Camera> _camerasForAdd;
        /// <summary>
        /// Set by OnDragEnd when food is eaten and consumed, then reset, by the polling loop in
        /// WaitForEat.
        /// </summary>
        private bool _isEat;

        private bool _isFollowing;

        public PickedFood LastEatedFood { get; private set; }

        /// <summary>
        /// Only one emotion loop runs at a time, because StartWaitingEmotion stops this one before
        /// starting another.
        /// </summary>
        private Coroutine _timerToEmotion;
        /// <summary>
        /// Used as a delay before the panda's hungry or follow idle animations;
        /// SetIdelWithoutWaitingFood raises it to float.MaxValue, so delays taken from it no longer
        /// end within a session.
        /// </summary>
        private float _timeToGiveMeal = 3;

        private List<GameObject> _objectsInHandForDelete = new List<GameObject>();
        /// <summary>
        /// The target food for the current WaitForEat; it stays null in the repeat lesson, which
        /// makes GetReaction answer Like.
        /// </summary>
        private InteractiveObject _successFood;
        private UBubble _bubble;

        public FeedingLessonPandaController PandaController { get { return _pandaController; } }
        
        /// <summary>
        /// After being re-enabled the controller needs StartFeeding again, because the drag
        /// handlers are only subscribed there.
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
            // On wide screens the hands are shifted 0.2 units left in local space.
            if (Core.AppSettings.Instance.ScreenAspect == Core.AppSettings.ScreenAspects.Wide)
            {
                _handsController.transform.localPosition = new Vector3(-.2f, 0f, 0f);
            }
            ClearHands();
            _following.LookAtFriedge();
            _pandaController.Welcome();

            if (_camerasForAdd != null)
            {
                foreach (var camera in _camerasForAdd)
                {
                    EasyTouch.AddCamera(camera);
                }
            }

            EasyTouch.On_DragStart += OnDragStrart;
            EasyTouch.On_DragEnd += OnDragEnd;
        }

        /// <summary>
        /// availableObjects[i] is cloned into Hands[i], so the list must not be longer than the
        /// hand list. The originals are deactivated and the clones shown. After the eat flag is
        /// seen, the hands are hidden and every clone is destroyed again.
        /// </summary>
        public IEnumerator WaitForEat(List<InteractiveObject> availableObjects, InteractiveObject succesFood = null)
        {
            ClearHands();

            _successFood = succesFood;

            // A fresh list is made after ClearHands has destroyed the previous clones, so old
            // entries are not destroyed twice.
            _objectsInHandForDelete = new List<GameObject>();
            for (int i = 0; i < availableObjects.Count; i++)
            {
                var obj = Instantiate(availableObjects[i].GameObject);
                _objectsInHandForDelete.Add(obj);
                obj.transform.SetParent(_handsController.Hands[i].FoodRootGO);
                obj.transform.localPosition = Vector3.zero;
                availableObjects[i].GameObject.SetActive(false);
                obj.SetActive(true);
            }

            _handsController.ShowAllHands();

            while (!_isEat)
            {
                yield return null;
            }

            _isEat = false;

            _handsController.HideAllHands();

            ClearHands();
        }

        public void SetIdelWithoutWaitingFood()
        {
            _timeToGiveMeal = float.MaxValue;
        }

        private void ClearHands()
        {
            for (int i = 0; i < _objectsInHandForDelete.Count; i++)
            {
                Destroy(_objectsInHandForDelete[i]);
            }
        }

        /// <summary>
        /// Reacts only when a picked object has a PickedFood on itself or a parent and input is not
        /// blocked. It starts the FollowMeal loop, which fires first after 10 s and then every
        /// _timeToGiveMeal, 3 s by default.
        /// </summary>
        private void OnDragStrart(Gesture gest)
        {
            if (gest != null && gest.pickedObject != null && App.Instance.InputBlocker.IsBlocked == false)
            {
                var food = gest.pickedObject.GetComponentInParent<PickedFood>();
                if (food)
                {
                    WaitingType waitingType = WaitingType.FollowMeal;

                    StartWaitingEmotion(TIME_TO_HUNGRY_AFTER_EAT, _timeToGiveMeal, waitingType);
                    GrabObject(food);
                }
            }
        }

        /// <summary>
        /// Unparents the food so it can follow the pointer, and opens the panda's mouth. It
        /// disables all child colliders and turns off gravity and velocity on the root Rigidbody so
        /// the food does not fall or drift while it is carried.
        /// </summary>
        private void GrabObject(PickedFood obj)
        {
            obj.transform.parent = null;
            _following.StartFollow(obj.transform);
            _isFollowing = true;
            _pandaController.OpenMouth();
            PickedFood pickedFood = obj.GetComponent<PickedFood>();
            if (pickedFood)
            {
                pickedFood.Grab();
            }

            Collider[] colliders = obj.GetComponentsInChildren<Collider>();
            foreach (Collider c in colliders)
            {
                if (c)
                {
                    c.enabled = false;
                }
            }

            Rigidbody rigidbody = obj.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                rigidbody.useGravity = false;
                rigidbody.angularVelocity = Vector3.zero;
                rigidbody.velocity = Vector3.zero;
            }
            Vector3 objPos = obj.transform.position;
            obj.transform.position = new Vector3(objPos.x, objPos.y, objPos.z);
        }

        /// <summary>
        /// Only a drag that started on food is resolved. Food counts as eaten when CloseMouth
        /// reports it and the panda is unlocked for eating; it is then moved to y = 100 and flagged
        /// for WaitForEat. Otherwise it returns and a Hungry loop starts after _timeToGiveMeal,
        /// repeating every 10 s.
        /// </summary>
        private void OnDragEnd(Gesture gest)
        {
            if (_isFollowing)
            {
                StopWaitingEmotion();

                GameObject gameObject = _following.EndFollow();
                _isFollowing = false;
                PickedFood food = gameObject.GetComponent<PickedFood>();


                bool isGiveFood = _pandaController.CloseMouth();
                if (isGiveFood && _pandaController.IsUnlockingForEat)
                {
                    gameObject.transform.position = new Vector3(0, 100f, 0);
                    LastEatedFood = food;
                    _isEat = true;
                }
                else
                {
                    food.ComeBack();
                    StartWaitingEmotion(_timeToGiveMeal, TIME_TO_HUNGRY_AFTER_EAT, WaitingType.Hungry);
                }
            }

            // Runs after every drag end, including drags that never grabbed food.
            _following.LookAtCentre();
        }

        /// <summary>
        /// On success the panda takes the food's particle gradient and reacts, and Destroy receives
        /// the PickedFood component, so only that component is removed. Both branches restart the
        /// Hungry loop, after 10 s on success and after _timeToGiveMeal on failure.
        /// </summary>
        public void ShowRepeatResult(bool success)
        {
            if (success)
            {
                _pandaController.CurrentGradient = LastEatedFood.ParticlesGradient;
                Destroy(LastEatedFood);
                StartWaitingEmotion(TIME_TO_HUNGRY, TIME_TO_HUNGRY, WaitingType.Hungry);
                ShowReaction(GetReaction());
            }
            else
            {
                _pandaController.Decline();
                StartWaitingEmotion(_timeToGiveMeal, TIME_TO_HUNGRY, WaitingType.Hungry);
            }
        }

        /// <summary>
        /// Likes the food when there is no target or when the eaten FoodType matches the target's;
        /// otherwise it dislikes it. The strong reactions are never returned here.
        /// </summary>
        private Reactions GetReaction()
        {
            if (_successFood == null)
            {
                return Reactions.Like;
            }
            PickedFood successFood = _successFood.GameObject.GetComponent<PickedFood>();
            if (successFood != null && LastEatedFood.FoodType == successFood.FoodType)
            {
                return Reactions.Like;
            }
            return Reactions.Dislike;
        }

        private void StartWaitingEmotion(float startDelay, float loopDelay, WaitingType waitingType)
        {
            if (_timerToEmotion != null)
                StopCoroutine(_timerToEmotion);

            _timerToEmotion = StartCoroutine(WaitToEmotion(startDelay, loopDelay, waitingType));
        }

        public void StopWaitingEmotion()
        {
            if (_timerToEmotion != null)
                StopCoroutine(_timerToEmotion);
        }

        public enum WaitingType
        {
            Hungry,
            FollowDecline,
            FollowMeal,
            FollowLikeMeal,
            FollowDislike,
        }

        /// <summary>
        /// Waits startDelay, then triggers the chosen animation every loopDelay until stopped.
        /// FollowDecline does nothing, and FollowDislike falls through to the default Hungry.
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
        /// Values outside the four reactions fall back to Decline.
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

        /// <summary>
        /// Runs onFire once after time seconds; a null callback just ends the wait.
        /// </summary>
        private IEnumerator Wait(float time, Action onFire)
        {
            yield return new WaitForSeconds(time);
            onFire?.Invoke();
        }
    }
}
