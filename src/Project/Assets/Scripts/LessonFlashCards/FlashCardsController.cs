/*
 * Lays out a queue of cards along a row shaped by animation curves, and places the say and repeat
 * buttons, text box and mic around it. Init must run before RepositionCards, because it fills the
 * queue and creates the text box that the first layout aligns. ActiveCard is always the third card
 * in queue order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class FlashCardsController : MonoBehaviour
	{
		[SerializeField]
		private FlashCard _cardPrefab;
		[SerializeField] 
		private Animator _sayButtonAnimator;
		[SerializeField] 
		private Animator _repeatButtonAnimator;
		[SerializeField]
		private Tappable _sayTappable;
		[SerializeField]
		private Tappable _repeatTappable;
		[SerializeField]
		private Transform _micPivot;
		[SerializeField]
		private AnimationCurve _scaleCurve;
		[SerializeField]
		private AnimationCurve _moveCurve;
		[SerializeField]
		private AnimationCurve _bounceCurve;
		[SerializeField]
		private Transform _cardsParent;

		private FlashCardsTextBox _textBox;

		[HideInInspector]public bool LastTapWasSay = false;

		private Queue<FlashCard> _cards = new Queue<FlashCard>();
		int _cardsNum;
		bool _wasFirstSetup = false;
		/// <summary>
		/// Added to each card's queue index before the curve lookup. A value of 1 shows cards one
		/// slot further along; 0 is the resting layout.
		/// </summary>
		float _additionalOffset;

		public Transform MicPlaceholder { get { return _micPivot; } }
		public Queue<FlashCard> Cards { get { return _cards; } }

		public void Init(int cardsNum)
		{
			_cardsNum = cardsNum;
			for ( int i = 0; i < _cardsNum; i++ )
			{
				FlashCard card = Instantiate<FlashCard>(_cardPrefab);
				card.transform.parent = _cardsParent;
				card.transform.localPosition = Vector3.zero;
				card.transform.localScale = Vector3.one;
				_cards.Enqueue(card);
			}
			_textBox = LocalUIObjects.Instance.CreateWidget<FlashCardsTextBox>();
			transform.position = Vector3.zero;
		}

		public void RepositionCards()
		{
			int i = 0;
			foreach (var card in _cards)
			{
				float positionValue = i + _additionalOffset;
				// Clamping to -1..7 means that with offset 0 the tenth card (i = 9) gets the same
				// position and scale as the eighth.
				positionValue = Mathf.Clamp(positionValue, -1f, 7);
				float position = _moveCurve.Evaluate(positionValue);
				float scale = _scaleCurve.Evaluate(positionValue);
				card.transform.localPosition = new Vector3(position, 0, card.transform.localPosition.z);
				card.transform.localScale = Vector3.one * scale;
				++i;
			}
			// Runs only on the first call, so per-frame calls from AddOffset don't shift the row
			// again. It aligns the row to its renderer bounds, gives the say button the parent's
			// x, and moves the text box to the cards' main-camera screen x while keeping its
			// UI-camera screen y.
			if (!_wasFirstSetup)
			{
				var totalBounds = RendererUtils.GetTotalBoundsByRenderers(_cardsParent, true);
				_cardsParent.Translate(_cardsParent.position.x - totalBounds.center.x, 0, 0);
				_sayButtonAnimator.transform.position = new Vector3(_cardsParent.transform.position.x, _sayButtonAnimator.transform.position.y, _sayButtonAnimator.transform.position.z);
				Vector3 pos = LocalUIObjects.Instance.UICamera.WorldToScreenPoint(_textBox.transform.position);
				pos.x = Camera.main.WorldToScreenPoint(_cardsParent.position).x;
				_textBox.transform.position = LocalUIObjects.Instance.UICamera.ScreenToWorldPoint(pos);
				_wasFirstSetup = true;
			}
		}

		IEnumerator AddOffset(float offset)
		{
			float timePassed = 0;
			float targetOffset = offset;
			// The duration is the bounce curve's last key time; after the loop the offset is set
			// exactly to the target.
			float moveToNextTime = _bounceCurve[_bounceCurve.length - 1].time;
			while (timePassed < moveToNextTime)
			{
				timePassed += Time.deltaTime;
				var value = (timePassed / moveToNextTime);
				_additionalOffset = 1f - _bounceCurve.Evaluate(value);
				RepositionCards();
				yield return null;
			}
			_additionalOffset = targetOffset;
			RepositionCards();
		}

		public IEnumerator Next()
		{
			// The front card moves to the back, so every index drops by one, and offset 1 keeps
			// each card visually in place before easing. Example: the card at index 3 becomes
			// index 2, the new active card, and slides from slot 3 to slot 2.
			var first = _cards.Dequeue();
			_cards.Enqueue(first);
			first.Clear();
			_additionalOffset = 1f;
			yield return AddOffset(0);
		}

		public int ActiveCardIndex { get { return 2; } }
		public FlashCard ActiveCard { get { return _cards.ToArray()[ActiveCardIndex]; } }

		public void ShowTextBox(string text)
		{
			_textBox.Show(text);
		}

		public void HideTextBox()
		{
			_textBox.Hide();
		}

		public void ShowSayButton()
		{
			_sayButtonAnimator.SetTrigger("show");
		}

		public void HideSayButton()
		{
			_sayButtonAnimator.SetTrigger("hide");
		}

		public void TapSayButton()
		{
			_sayButtonAnimator.SetTrigger("tap");
		}

		public void ShowRepeatButton()
		{
			// Places the repeat button at the top-right corner of the active card's combined
			// renderer bounds, keeping its own z.
			var bounds = RendererUtils.GetTotalBoundsByRenderers(ActiveCard.transform, true);
			Vector3 finalPos = _repeatButtonAnimator.transform.position;
			finalPos.x = bounds.max.x;
			finalPos.y = bounds.max.y;
			_repeatButtonAnimator.transform.position = finalPos;
			_repeatButtonAnimator.SetTrigger("show");
		}

		public void HideRepeatButton()
		{
			_repeatButtonAnimator.SetTrigger("tap");
		}

		public IEnumerator WaitControllTap()
		{
			var waiter = new WaitForTappableClick(new[] { _sayTappable, _repeatTappable }, true);
			yield return waiter;
			// True only when the say tappable was clicked; any other tap counts as repeat.
			LastTapWasSay = (waiter.Current == _sayTappable);
		}

		public Mic CreateAndPositionMic()
		{
			var mic = LocalUIObjects.Instance.CreateWidget<Mic>();
			Vector3 micPos = Camera.main.WorldToScreenPoint(_micPivot.position);
			mic.transform.localScale = Vector3.one * 0.6f;
			
			Vector2 anchoredPosition;
			// Maps the pivot's main-camera screen point into the canvas through the UI camera,
			// falling back to the canvas origin on failure. The x is then replaced with the text
			// box's in either case.
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(Dramevio.Core.Scene.Instance.Canvas.GetComponent<RectTransform>(), micPos,
				 LocalUIObjects.Instance.UICamera, out anchoredPosition))
			{
				anchoredPosition = Vector2.zero;
			}
			
			RectTransform r = mic.transform as RectTransform;
			r.anchoredPosition = anchoredPosition;
			Vector3 newPos = mic.transform.position;
			newPos.x = _textBox.transform.position.x;
			mic.transform.position = newPos;
			return mic;
		}

		void OnDestroy()
		{
			// The text box comes from CreateWidget in Init and is destroyed here together with the
			// controller.
			if ( _textBox )
				Destroy(_textBox.gameObject);
		}
	}
}
