/*
 * On each tap, ramps the Animator float "touch" up to 1 and then back down to 0. A new tap cancels
 * the running ramp and restarts it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Tappable))]
public class FlagAnimationBlender : MonoBehaviour
{
	private const string PARAM_NAME = "touch";

	[SerializeField]
	[Range(0f, 10f)]
	private float _upSpeed = 1f;

	[SerializeField]
	[Range(0f, 10f)]
	private float _downSpeed = 4f;

	private Animator _animator;

	private Coroutine _coroutine;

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
		if (_coroutine != null)
		{
			StopCoroutine(_coroutine);
		}
		_coroutine = StartCoroutine(ToUpAndDown());
	}

	private IEnumerator ToUpAndDown()
	{
		if (!_animator)
		{
			yield return null;
		}
		// Starting from the current value lets a repeated tap rise from wherever the flag is
		// instead of jumping.
		yield return StartCoroutine(CustomLerp(_animator.GetFloat("touch"), 1f, _upSpeed));
		yield return StartCoroutine(CustomLerp(1f, 0f, _downSpeed));
	}

	private IEnumerator CustomLerp(float from, float to, float speed)
	{
		float elepsTime = 0f;
		while (elepsTime < 1f)
		{
			// speed acts as a duration in seconds. With _downSpeed 4, t grows by deltaTime/4 each
			// frame, so the fall takes about 4 seconds. Mathf.Lerp clamps t, so overshooting 1
			// still ends exactly at "to".
			elepsTime += Time.smoothDeltaTime / speed;
			_animator.SetFloat("touch", Mathf.Lerp(from, to, elepsTime));
			yield return new WaitForEndOfFrame();
		}
	}
}
