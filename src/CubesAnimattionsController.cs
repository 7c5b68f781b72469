/*
 * Reacts to each tap on the Tappable by choosing an Animator trigger from the current layer-0
 * state. From idle it starts a random tap clip. From either tap clip it switches to the other one.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Tappable))]
public class CubesAnimattionsController : MonoBehaviour
{
	private Animator _animator;

	private void Start()
	{
		_animator = GetComponent<Animator>();
		GetComponent<Tappable>().OnSubmitAction += OnSubmitAction;
	}

	private void OnDestroy()
	{
		GetComponent<Tappable>().OnSubmitAction -= OnSubmitAction;
	}

	private void OnSubmitAction(Tappable obj, Gesture gesture)
	{
		// Only layer 0 is checked. A tap sets no trigger while the current state is none of these
		// three.
		if (_animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
		{
			_animator.SetTrigger(GetRandomAnim());
			return;
		}
		if (_animator.GetCurrentAnimatorStateInfo(0).IsName("tap_01"))
		{
			_animator.SetTrigger("tap_01_to_02");
			return;
		}
		if (_animator.GetCurrentAnimatorStateInfo(0).IsName("tap_02"))
		{
			_animator.SetTrigger("tap_02_to_01");
			return;
		}
	}

	private string GetRandomAnim()
	{
		// Random.value lies in 0 to 1, so each clip is chosen about half the time.
		if (Random.value > 0.5f)
		{
			return "tap_01";
		}
		return "tap_02";
	}
}
