/*
 * Gives one parameterless method per dialogue animation. Each method forwards its AnimationType to
 * Play, which hands it to the serialized animator controller.
 */
using UnityEngine;

public class MarketBuyDollDialogueActionPerformer : MonoBehaviour
{
	[SerializeField]
	private MarketBuyDollDialogueAnimatorController _animatorController;

	public void Play(MarketBuyDollDialogueAnimatorController.AnimationType animationType)
	{
		// _animatorController must be assigned in the inspector. The controller turns the enum
		// into an Animator trigger name.
		_animatorController.Play(animationType);
	}

	public void StartPosition()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.StartPosition);
	}

	public void BuyerPointToDoll()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.BuyerPointToDoll);
	}

	public void BuyerStay()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.BuyerStay);
	}

	public void SellerPointToDoll()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.SellerPointToDoll);
	}

	public void SellerStay()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.SellerStay);
	}

	public void BuyerTakeDoll()
	{
		Play(MarketBuyDollDialogueAnimatorController.AnimationType.BuyerTakeDoll);
	}
}
