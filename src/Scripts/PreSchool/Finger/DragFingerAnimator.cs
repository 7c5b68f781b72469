/*
 * Plays a looping drag hint. The finger shrinks to 0.8 over 0.25 seconds, slides from source to
 * destination over 1 second, and grows back to 1 over 0.5 seconds. Both Move overloads store start
 * and end in canvas coordinates, put the finger at the start and begin the loop.
 */
using System.Collections;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool.Widget.Finger {
    public class DragFingerAnimator : BaseFingerAnimator {
        private Vector2 _from;
        private Vector2 _to;
        private Canvas _canvas;
        private RectTransform _rect;

        /// <summary>
        /// The source is converted through the main scene canvas; the destination goes through the
        /// given canvas using the main camera.
        /// </summary>
        public void Move(RectTransform source, Transform destination, Canvas c) {
            _canvas = c;
            _rect = GetComponent<RectTransform>();
            _from = Scene.Instance.Canvas.RectTransformToCanvas(source);
            _rect.anchoredPosition = _from;
            _to = _canvas.WorldToCanvas(destination.position, Camera.main);
            StartCoroutine(Animation());
        }

        /// <summary>
        /// The source is converted with a null camera and the destination with Camera.main.
        /// </summary>
        public void Move(Vector3 sourcePosition, Vector3 destinationPosition, Canvas c) {
            _canvas = c;
            _rect = GetComponent<RectTransform>();
            _from = c.WorldToCanvas(sourcePosition, null);
            _rect.anchoredPosition = _from;
            _to = _canvas.WorldToCanvas(destinationPosition, Camera.main);
            StartCoroutine(Animation());
        }

        /// <summary>
        /// Clamp01 keeps each coefficient within 0..1. Values are set again after the loops because
        /// the last frame can stop short. The coroutine then starts a new copy of itself, so the
        /// cycle repeats until the object is disabled or destroyed.
        /// </summary>
        private IEnumerator Animation() {
            _rect.anchoredPosition = _from;
            _rect.localScale = Vector2.one;
            float timePased = 0;
            while (timePased < 0.25f) {
                float coef = Mathf.Clamp01(timePased / 0.25f);
                _rect.localScale = Vector2.Lerp(Vector2.one, new Vector2(ZoomOutScale, ZoomOutScale), coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            timePased = 0;
            while (timePased < 1) {
                float coef = Mathf.Clamp01(timePased / 1.0f);
                _rect.anchoredPosition = Vector2.Lerp(_from, _to, coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            timePased = 0;
            while (timePased < 0.5f) {
                float coef = Mathf.Clamp01(timePased / 0.5f);
                _rect.localScale = Vector2.Lerp(new Vector2(ZoomOutScale, ZoomOutScale), Vector2.one, coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            _rect.anchoredPosition = _to;
            _rect.localScale = Vector2.one;
            StartCoroutine(Animation());
        }
    }
}
