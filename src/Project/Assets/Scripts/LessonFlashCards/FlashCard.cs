/*
 * A single flash card. The controller places lesson icons into it, and its animation methods each
 * set one animator trigger.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class FlashCard : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;
		[SerializeField]
		private Transform _iconRoot;
		private GameObject _iconInstance;
		
		public void ApplyElement(InteractiveObject elem)
		{
			// The lesson object's own GameObject is reparented under _iconRoot with its local
			// transform reset, so it sits centred at unit scale.
			_iconInstance = elem.GameObject;
			_iconInstance.transform.parent = _iconRoot;
			_iconInstance.SetActive(true);
			_iconInstance.transform.localPosition = Vector3.zero;
			_iconInstance.transform.localRotation = Quaternion.identity;
			_iconInstance.transform.localScale = Vector3.one;
		}

		public void Clear()
		{
		}

		public void PlayShow()
		{
			_animator.SetTrigger("show");
		}

		public void PlaySpin()
		{
			_animator.SetTrigger("spin");
		}

		public void PlayTap()
		{
			_animator.SetTrigger("tap");
		}

		public void Reset()
		{
			_animator.SetTrigger("reset");
		}

		public void Win()
		{
			_animator.SetTrigger("win");
		}

		public void Lose()
		{
			_animator.SetTrigger("lose");
		}
	}
}
