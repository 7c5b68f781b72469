/*
 * One selectable food entry in the scroll. ApplyData stores the basket data and callback and
 * parents a basket clone under the plate container. It also clones the star prefab onto the
 * attractor set chosen by price, subscribes to the tap button and schedules an automatic callback
 * half a second later. The star animators are kept in attractor order, so star indices in the
 * animation methods follow that order.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Dramevio.PreSchool;

namespace Dramevio.PreSchool
{
	public class FoodTile : MonoBehaviour
	{
		#region Property

		public bool IsSelected { get; set; }

		public GameObject AnimationTarget;

		public PandaMetascreenController.FoodBasketData Data { get { return _data; } }

		[SerializeField]
		private Animator _foodPlateContainer;
		[SerializeField]
		private Tappable _button;
		[SerializeField]
		private Renderer _cartoonImage;
		private PandaMetascreenController.FoodBasketData _data;
		private Action<FoodTile> _onPlay;

		#endregion

		/// <summary>
		/// Intended for a single call; each call adds another tap subscription and another set of
		/// stars.
		/// </summary>
		public void ApplyData(PandaMetascreenController.FoodBasketData data, Action<FoodTile> onPlay)
		{
			_data = data;
			this._onPlay = onPlay;
			if (_data.Basket != null)
			{
				var basket = Instantiate(_data.Basket);
				basket.transform.parent = _foodPlateContainer.transform;
				basket.transform.localPosition = Vector3.zero;
				basket.transform.localScale = Vector3.one * 4;
				basket.transform.localEulerAngles = Vector3.zero;
			}
			// The template is hidden so that only the placed clones show; each clone is activated
			// after it copies its attractor's transform.
			_starPrefab.SetActive(false);
			var attractors = GetParticlesAttractors();
			foreach (var attractor in attractors)
			{
				var star = Instantiate(_starPrefab);
				star.transform.parent = attractor.parent;
				star.transform.position = attractor.position;
				star.transform.rotation = attractor.rotation;
				star.transform.localScale = attractor.localScale;
				_starAnimators.Add(star.GetComponent<Animator>());
				star.SetActive(true);
			}
			this.IsSelected = false;
			_button.OnSubmitAction += OnSubmitAction;
			StartCoroutine(CAutoStart());
		}

		IEnumerator CAutoStart()
		{
			// After half a second the callback fires once, just as a tap would.
			yield return new WaitForSeconds(0.5f);
			if (_onPlay != null)
			{
				_onPlay(this);
            }
        }

		public void SetColor(Color color)
		{
			_cartoonImage.material.SetColor("_Color", color);
		}

		/// <summary>
		/// Together with ApplyData, which resets it to false, this is where IsSelected is set,
		/// keeping it in step with the plate's "active" animator flag.
		/// </summary>
		public void SetCurrent(bool value)
		{
			this._foodPlateContainer.SetBool("active", value);
			this.IsSelected = value;
		}

		[SerializeField]
		private GameObject _starPrefab;
		[SerializeField]
		private Transform[] _starAttractors1;
		[SerializeField]
		private Transform[] _starAttractors2;
		[SerializeField]
		private Transform[] _starAttractors3;
		private List<Animator> _starAnimators = new List<Animator>();

		/// <summary>
		/// Price 1 selects the first set and 5 the second; any other price, including zero, falls
		/// through to the third.
		/// </summary>
		public Transform[] GetParticlesAttractors()
		{
			if (Data.Price == 1)
			{
				return _starAttractors1;
			}
			if (Data.Price == 5)
			{
				return _starAttractors2;
			}
			return _starAttractors3;
		}

		public void PlayAddStarsAnimation(int starId)
		{
			// starId indexes stars in attractor order; an index beyond the created stars throws.
			_starAnimators[starId].SetTrigger("fill");
		}

		public void PlayNoStarsAnimation()
		{
			foreach (Animator anim in _starAnimators)
			{
				anim.SetTrigger("fail");
			}
		}
		public void ResetStarsAnimation()
		{
			foreach(Animator anim in _starAnimators)
			{
				anim.ResetTrigger("fill");
				anim.ResetTrigger("fail");
				// Clears both pending triggers before jumping to "empty" so a queued fill or fail
				// cannot replay afterwards.
				anim.Play("empty");
			}
		}

		private void OnSubmitAction(Tappable target, Gesture gesture)
		{
			if (_onPlay != null)
			{
				_onPlay(this);
			}
		}
	}
}
