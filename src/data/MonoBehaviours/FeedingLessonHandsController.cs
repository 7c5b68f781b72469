/*
 * Shows and hides three animated hands that carry food. Each hand pairs an Animator with the
 * transform that food is parented to. SetFood parents the food into those roots, ShowAllHands
 * fires each "show" trigger after its own random delay, and HideAllHands fires the "hide" triggers
 * at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
	public class FeedingLessonHandsController : MonoBehaviour
	{
		[Serializable]
		public struct AnimatedHand
		{
			public Animator Animator;
			public Transform FoodRootGO;
			
		}

		#region Serialized
		
		[SerializeField] private AnimatedHand _topHand;
		[SerializeField] private AnimatedHand _midHand;
		[SerializeField] private AnimatedHand _botHand;

		#endregion
	
		private const string SHOW_KEY = "show";
		private const string HIDE_KEY = "hide";

		/// <summary>
		/// Never assigned, so it keeps the float default of 0, and show delays fall between 0 and
		/// 0.3 seconds.
		/// </summary>
		private float MIN_DELAY;
		private float MAX_DELAY = 0.3f;

		private List<AnimatedHand> _hands;
		/// <summary>
		/// Built once, on first access, from copies of the three structs in top, mid, bottom order.
		/// Later changes to the serialized fields are not seen through this list.
		/// </summary>
		public List<AnimatedHand> Hands
		{
			get
			{
				return _hands ?? (_hands = new List<AnimatedHand>()
				{
					_topHand,
					_midHand,
					_botHand
				});
			}
		}

		public Transform TopFoodRoot { get { return _topHand.FoodRootGO; } }

		public Transform MidFoodRoot { get { return _midHand.FoodRootGO; } }

		public Transform BotFoodRoot { get { return _botHand.FoodRootGO; } }

		#region Public Functions

		/// <summary>
		/// Each argument is moved under its matching hand's food root. A null argument would throw
		/// at its SetParent call.
		/// </summary>
		public void SetFood(Transform topFood, Transform midFood, Transform botFood)
		{
			topFood.SetParent(_topHand.FoodRootGO);
			midFood.SetParent(_midHand.FoodRootGO);
			botFood.SetParent(_botHand.FoodRootGO);
		}

		public void ShowAllHands()
		{
			foreach (var hand in Hands) {
				// The lambda captures a local copy of the hand for the delayed trigger.
				var _hand = hand;
				StartCoroutine(Wait(Random.Range(MIN_DELAY, MAX_DELAY), () => _hand.Animator.SetTrigger(SHOW_KEY)));
			}
		}

		public void HideAllHands()
        {
            foreach (var hand in Hands)
            {
                hand.Animator.SetTrigger(HIDE_KEY);
            }
        }

		#endregion

		#region Private Functions

		/// <summary>
		/// Calls onFire once, after delay seconds, on this component's coroutine.
		/// </summary>
		IEnumerator Wait(float delay, System.Action onFire)
		{
			yield return new WaitForSeconds(delay);
			onFire();
		}

		#endregion
	}
}
