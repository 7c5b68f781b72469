/*
 * Maps each AnimationType to an Animator trigger name through a static table, filled once in the
 * static constructor. Play fires that trigger and logs it. OnFinish only logs the clip name
 * reported by an animation event.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MarketBuyDollDialogueAnimatorController : MonoBehaviour
{
	public enum AnimationType
	{
		StartPosition,
		BuyerPointToDoll,
		BuyerStay,
		SellerPointToDoll,
		SellerStay,
		BuyerTakeDoll
	}

	[SerializeField]
	private Animator _animator;

	private static readonly Dictionary<AnimationType, string> TriggerNames;

	static MarketBuyDollDialogueAnimatorController()
	{
		TriggerNames = new Dictionary<AnimationType, string>();
		TriggerNames.Add(AnimationType.StartPosition, "start_position");
		TriggerNames.Add(AnimationType.BuyerPointToDoll, "buyer_point_to_doll");
		TriggerNames.Add(AnimationType.BuyerStay, "buyer_stay");
		TriggerNames.Add(AnimationType.SellerPointToDoll, "seller_point_to_doll");
		TriggerNames.Add(AnimationType.SellerStay, "seller_stay");
		TriggerNames.Add(AnimationType.BuyerTakeDoll, "buyer_take_doll");
	}

	private void Awake()
	{
		// Awake replaces any inspector-assigned _animator with the Animator on this object, which
		// RequireComponent guarantees.
		_animator = GetComponent<Animator>();
	}

	public void Play(AnimationType animationType)
	{
		// The indexer throws KeyNotFoundException for a value missing from TriggerNames. All six
		// current values are present.
		_animator.SetTrigger(TriggerNames[animationType]);
		Debug.Log("amimation start: " + animationType);
	}

	public void OnFinish(AnimationEvent animationEvent)
	{
		Debug.Log("animation finished: " + animationEvent.animatorClipInfo.clip.name);
	}
}
