using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    /// <summary>An object the user drags onto its apply zone: OnApply on its own zone, OnWrong on another zone, back to its place otherwise.</summary>
    public class Draggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameObject DragApplyZone;

        public bool UserInteractionEnabled = true;

        public event Action<Draggable> OnStartDrag;
        public event Action<Draggable> OnFinishDrag;
        public event Action<Draggable> PointerDown;
        public event Action<Draggable> PointerUp;
        public event Action<Draggable> OnApply;
        public event Action<Draggable> OnWrong;

        protected bool _isDragged;
        private Vector3 _startPosition;
        private GameObject _pointerOver;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (UserInteractionEnabled && PointerDown != null)
                PointerDown(this);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (UserInteractionEnabled && PointerUp != null)
                PointerUp(this);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!UserInteractionEnabled)
                return;
            _isDragged = true;
            _startPosition = transform.position;
            if (OnStartDrag != null)
                OnStartDrag(this);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_isDragged)
                return;
            _pointerOver = eventData.pointerCurrentRaycast.gameObject;
            var cam = Camera.main;
            if (transform is RectTransform || cam == null)
                transform.position = eventData.position;
            else
            {
                var screen = cam.WorldToScreenPoint(transform.position);
                transform.position = cam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, screen.z));
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!_isDragged)
                return;
            _isDragged = false;
            _pointerOver = eventData.pointerCurrentRaycast.gameObject;
            var zone = GetFirstApplyZone();
            if (zone == null || zone != DragApplyZone)
                transform.position = _startPosition;
            if (OnFinishDrag != null)
                OnFinishDrag(this);
            if (zone != null && zone == DragApplyZone)
            {
                if (OnApply != null)
                    OnApply(this);
            }
            else if (zone != null && OnWrong != null)
                OnWrong(this);
        }

        /// <summary>The apply zone (of any draggable) under the pointer where the drag went, or null.</summary>
        public GameObject GetFirstApplyZone()
        {
            var zones = FindObjectsOfType<Draggable>();
            for (var t = _pointerOver != null ? _pointerOver.transform : null; t != null; t = t.parent)
            {
                if (Array.Exists(zones, d => d.DragApplyZone == t.gameObject || d is MultipleTargetsDraggable m && Array.IndexOf(m.multipleDragApplyZones, t.gameObject) >= 0))
                    return t.gameObject;
            }
            return null;
        }
    }
}
