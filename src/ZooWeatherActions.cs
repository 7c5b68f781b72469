/*
 * Drives four seasonal Animators through their shared "animate" bool. StartAll sets it on all
 * four, and the two target methods set it on any given Animator. StopAll clears it on all four and
 * immediately clears particles under each season's object.
 */
using UnityEngine;

public class ZooWeatherActions : MonoBehaviour
{
	[SerializeField]
	private Animator _winter;

	[SerializeField]
	private Animator _summer;

	[SerializeField]
	private Animator _autumn;

	[SerializeField]
	private Animator _spring;

	public void StartAll()
	{
		_winter.SetBool("animate", value: true);
		_summer.SetBool("animate", value: true);
		_autumn.SetBool("animate", value: true);
		_spring.SetBool("animate", value: true);
	}

	public void SetAnimationBoolTrue(Animator target)
	{
		target.SetBool("animate", value: true);
	}

	public void SetAnimationBoolFalse(Animator target)
	{
		target.SetBool("animate", value: false);
	}

	public void StopAll()
	{
		Debug.Log("StopAll");
		_winter.SetBool("animate", value: false);
		_summer.SetBool("animate", value: false);
		_autumn.SetBool("animate", value: false);
		_spring.SetBool("animate", value: false);
		IstantStopParticles(_winter.gameObject);
		IstantStopParticles(_summer.gameObject);
		IstantStopParticles(_autumn.gameObject);
		IstantStopParticles(_spring.gameObject);
	}

	private void IstantStopParticles(GameObject obj)
	{
		// includeInactive also finds particle systems on disabled children, so none keep old
		// particles when re-enabled.
		ParticleSystem[] componentsInChildren = obj.GetComponentsInChildren<ParticleSystem>(includeInactive: true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			// Clear only removes live particles. It does not stop emission, so that is left to the
			// clips driven by the cleared bool.
			componentsInChildren[i].Clear(withChildren: true);
		}
	}
}
