/*
 * Wraps an ABCGameLetter as an always-on-top draggable and turns pointer input into letter events.
 * Pointer down picks the letter and raises LetterPicked, dragging raises LetterDragged, and a
 * release without a drag raises LetterClicked. Assigning Letter turns interaction off and records
 * the letter's start position and renderer bounds. ResetPosition returns to that position, and
 * OnDrag uses the bounds to offset the dragged wrapper.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    public class InteractableLetterWrapper : AlwaysTopDraggable, IPointerClickHandler
    {
		public event Action<ABCGameLetter, bool> LetterPicked;
		public event Action<ABCGameLetter> LetterDroppedOverQuestionSign;
		public event Action<ABCGameLetter> LetterDragged;
        public event Action<ABCGameLetter> LetterClicked;

        private Vector3 _initialPosition;
		private ABCGameLetter _letter;
		/// <summary>
		/// Reset on every pointer down and set by the first drag, so it separates clicks from drags
		/// within one press.
		/// </summary>
		private bool wasDrag;
        private Bounds _letterBounds;

        public Vector3 LetterInitialPosition { get { return _initialPosition; } }
        
		public ABCGameLetter Letter
		{
			get
			{
				return _letter;
			}

			set
			{
				// Interaction stays off after assignment until something sets
				// UserInteractionEnabled again.
				UserInteractionEnabled = false;
				_letter = value;
				_initialPosition = _letter.transform.position;
                _letterBounds = RendererUtils.GetTotalBoundsByRenderers(_letter.transform);
            }
		}

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            if (!UserInteractionEnabled)
            {
                return;
            }
            if (_isDragged)
            {
                // Lifts the wrapper by the letter's horizontal half-extent on top of the base drag
                // move; a letter 2 units wide shifts up by 1.
                this.transform.position += new Vector3(0, _letterBounds.extents.x);
                wasDrag = true;
                if (LetterDragged != null)
                {
                    LetterDragged(_letter);
                }

            }
        }

        Vector2 pointerDownPosition = Vector2.zero;
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (!UserInteractionEnabled)
            {
                return;
            }
            wasDrag = false;
            _letter.OnPick();
            if (LetterPicked != null)
            {
                LetterPicked(_letter, false);
            }

            pointerDownPosition = eventData.position;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Covers releases without a drag that Unity no longer counts as clicks because the
            // pointer moved. In that case OnPointerClick does not fire, so a click is not raised
            // twice.
            if (!wasDrag && !eventData.eligibleForClick && eventData.position != pointerDownPosition && LetterClicked != null)
            {
                LetterClicked(Letter);
            }
            
        }

        public IEnumerator ResetPosition(float duration = 0)
        {
            if (duration == 0)
            {
                // A zero duration moves the wrapper itself; a timed reset moves the letter's
                // transform along MoveTo's curve instead.
                this.transform.position = _initialPosition;
                yield break;
            }

            yield return Letter.MoveTo(_initialPosition, duration);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!wasDrag && LetterClicked != null)
            {
                LetterClicked(Letter);
            }
        }
        
        public void OnInteractionDisable()
        {
            _letter.MakeGrayscale(false);
        }

        public void OnInteractionEnable()
        {
            _letter.MakeColor();
        }
	}
}
