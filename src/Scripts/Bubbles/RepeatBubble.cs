/*
 * A bubble with a repeat button that scales in next to a target object and scales out before being
 * destroyed. The first Show maps the target's world position into the scene canvas, hooks the
 * callback to the button and runs the second Show. It then stretches the button over a given area
 * to enlarge its tappable region. The style picks which ear icon is visible.
 */
using System.Collections;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class RepeatBubble : LessonWidget
    {
        [SerializeField] 
        private RectTransform _parentPanel;
        
        [SerializeField]
        private AnimationCurve _showCurve;

        [SerializeField]
        private AnimationCurve _hideCurve;

        [SerializeField]
        private StyleParams[] _styleParams;

        [SerializeField]
        private Button _repeatButton;

        [SerializeField]
        private float _showHideAnimationTime = 0.2f;
        
        public enum Style
        {
            Left,
            Right
        }

        [System.Serializable]
        private class StyleParams
        {
            public Style Style;
            public GameObject EarIcon;
        }

        public IEnumerator Show(Transform target, Style style, UnityAction repeatCallback, RectTransform expandClickableAreaTransform, bool woldSpace = true)
        {
            var canvas = Scene.Instance.Canvas;
            var canvasRect = canvas.GetComponent<RectTransform>();
            var cam = canvas.worldCamera;

            // When woldSpace is false, the target is projected with the UI camera instead of the
            // canvas's world camera. The screen point is always mapped back into the canvas with
            // the UI camera.
            if (!woldSpace)
            {
                cam = LocalUIObjects.Instance.UICamera;
            }

            Vector3 wordPos = target.position;
            Vector3 screenPos = cam.WorldToScreenPoint(wordPos);

            Vector2 pos;
            // If the point can't be mapped into the canvas rectangle, the bubble falls back to the
            // canvas origin.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, LocalUIObjects.Instance.UICamera, out pos))
                pos = Vector2.zero;

            _repeatButton.onClick.AddListener(repeatCallback);

            yield return Show(pos, style);

            var buttonTransform = _repeatButton.rectTransform();
            var tmpParent = buttonTransform.parent.rectTransform();

            // The button is moved under the expand area only while its anchors are stretched to
            // that area, then returned to its old parent. Its localScale is reset after each move
            // because reparenting keeps world scale.
            buttonTransform.SetParent(expandClickableAreaTransform);
            buttonTransform.localScale = Vector3.one;

            buttonTransform.anchorMin = Vector2.zero;
            buttonTransform.anchorMax = Vector2.one;

            var offsetMin = buttonTransform.offsetMin;
            var offsetMax = buttonTransform.offsetMax;

            // For each axis, one offset is zeroed depending on the sign of the current offset. For
            // example, offsetMin.x = -20 keeps that left extension and sets offsetMax.x to 0.
            if (buttonTransform.offsetMin.x < 0)
                offsetMax.x = 0;
            else
                offsetMin.x = 0;

            if (buttonTransform.offsetMax.y < 0)
                offsetMax.y = 0;
            else
                offsetMin.y = 0;

            buttonTransform.offsetMax = offsetMax;
            buttonTransform.offsetMin = offsetMin;

            buttonTransform.SetParent(tmpParent);
            buttonTransform.localScale = Vector3.one;
        }

        public IEnumerator Show(Vector2 position, Style style)
        {
            gameObject.SetActive(true);

            var rt = GetComponent<RectTransform>();
            rt.anchoredPosition = position;

            ShowByStyle(style);

            float scale = 0;
            float startTime = Time.time;

            // The curve is sampled at elapsed time divided by _showHideAnimationTime; 0.1 s into a
            // 0.2 s animation samples it at 0.5. After the loop, the scale is forced to one.
            while (Time.time - startTime < _showHideAnimationTime)
            {
                scale = _showCurve.Evaluate((Time.time - startTime) / _showHideAnimationTime);
                _parentPanel.localScale = new Vector3(scale, scale, scale);
                Debug.Log("in");
                yield return true;
            }

            _parentPanel.localScale = Vector3.one;
        }

        public IEnumerator HideAndDestroy()
        {
            float scale = 1;
            float startTime = Time.time;

            while (Time.time - startTime < _showHideAnimationTime)
            {
                scale = _hideCurve.Evaluate((Time.time - startTime) / _showHideAnimationTime);
                _parentPanel.localScale = new Vector3(scale, scale, scale);
                yield return true;
            }

            _parentPanel.localScale = Vector3.one;

            Destroy(gameObject);
        }

        private void ShowByStyle(Style style)
        {
            foreach (var paramse in _styleParams)
            {
                var isNeedStyle = paramse.Style == style;

                if (isNeedStyle)
                {
                    _parentPanel.pivot = Vector2.zero;
                }

                paramse.EarIcon.SetActive(isNeedStyle);
            }
        }
    }
}
