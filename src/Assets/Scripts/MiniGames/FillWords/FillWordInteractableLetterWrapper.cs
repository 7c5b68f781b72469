/*
 * Wraps a FillWordGameLetter in a draggable, always-on-top handle and turns pointer input into
 * LetterPicked, LetterDragged and LetterClicked events for a listener. Assigning Letter records
 * the letter's start position and renderer bounds and turns interaction off. Pointer handlers then
 * do nothing of their own until UserInteractionEnabled is set again. Pointer down starts the
 * letter's pick reaction and resets the drag flag that click handling checks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    public class FillWordInteractableLetterWrapper : AlwaysTopDraggable, IPointerClickHandler
    {
        public event Action<FillWordGameLetter> LetterPicked;
        public event Action<FillWordGameLetter> LetterDragged;
        public event Action<FillWordGameLetter> LetterClicked;

        /// <summary>
        /// The letter's world position at assignment; ResetPosition returns to it.
        /// </summary>
        private Vector3 _initialPosition;
        private FillWordGameLetter _letter;
        private bool wasDrag;
        private Bounds _letterBounds;
        private Vector2 pointerDownPosition;

        //prop
        public Vector3 LetterInitialPosition { get { return _initialPosition; } }
    

        
        public FillWordGameLetter Letter
        {
            set
            {
                // A newly assigned letter starts non-interactive until UserInteractionEnabled is
                // set again.
                UserInteractionEnabled = false;
                _letter = value;
                _initialPosition = _letter.transform.position;
                _letterBounds = RendererUtils.GetTotalBoundsByRenderers(_letter.transform);
            }
            get
            {
                return _letter;
            }
        }

        //MB
    
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            // A drag step counts only while interaction is on and the base class reports a drag in
            // progress.
            if (!UserInteractionEnabled || !this._isDragged)
            {
                return;
            }
            transform.position += new Vector3(0, _letterBounds.extents.x);
            // Marks the gesture as a drag, so no click is reported for it.
            this.wasDrag = true;
            if(LetterDragged != null)
            {
                LetterDragged(_letter);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
        
            if(!UserInteractionEnabled)
            {
                return;
            }
        
            // Each press starts out as a possible click.
            wasDrag = false;
            _letter.OnPick();
        
            if(LetterPicked != null)
            {
                LetterPicked.Invoke(_letter);
            }
            this.pointerDownPosition = eventData.position;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if (!wasDrag && !eventData.eligibleForClick && eventData.position != pointerDownPosition && LetterClicked != null)
            {
               LetterClicked.Invoke(Letter);
            }
        }
        

        //funcs
        public IEnumerator ResetPosition(float duration = 0)
        {
            // Zero duration snaps this wrapper's transform; otherwise the letter's own curved move
            // to the same point is awaited.
            if(duration == 0)
            {
                transform.position = _initialPosition;
            }else
            {
                yield return _letter.MoveTo(this._initialPosition, duration);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click that ends a drag in the same press is ignored.
            if (!wasDrag && LetterClicked != null)
            {
                LetterClicked.Invoke(Letter);
            }
        }

        /// <summary>
        /// Disabling interaction fades the letter to gray slowly, and OnInteractionEnable below
        /// restores its color.
        /// </summary>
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
