using System.Collections;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    /// <summary>Word balloon: the text by a pivot (a world object or a UI zone), with a tail by style and an optional mic.</summary>
    public class UBubble : LessonWidget
    {
        public enum Styles
        {
            Left,
            Right,
            TopCenter
        }

        [SerializeField] private Text _text;
        [SerializeField] private Animator _animator;
        [SerializeField] private RectTransform _micPivotLeft;
        [SerializeField] private RectTransform _micPivotRight;

        private Mic _mic;

        public IEnumerator Show(InteractiveObject obj)
        {
            var options = obj.GameObject.GetComponent<ObjectUBubbleOptions>();
            Transform pivot = options != null && options.BubblePivot != null ? options.BubblePivot : obj.GameObject.transform;
            yield return Show(pivot, obj.Title, true, options != null ? options.BubbleStyle : Styles.TopCenter);
        }

        public IEnumerator Show(Transform pivot, string text, bool worldSpace, Styles style)
        {
            _text.text = text;
            if (worldSpace)
                this.rectTransform().anchoredPosition = Scene.Instance.Canvas.WorldToCanvas(pivot.position, Camera.main);
            else
                transform.position = pivot.position;
            gameObject.SetActive(true);
            yield return _animator.SetTriggerAndWait("show", "shown");
        }

        public Mic ShowMic(bool isLeft = false)
        {
            if (_mic == null)
            {
                _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
                _mic.transform.position = (isLeft ? _micPivotLeft : _micPivotRight).position;
            }
            _mic.gameObject.SetActive(true);
            return _mic;
        }

        public void DestroyMic()
        {
            if (_mic == null)
                return;
            Destroy(_mic.gameObject);
            _mic = null;
        }

        public IEnumerator HideAndDestroy()
        {
            DestroyMic();
            yield return _animator.SetTriggerAndWait("hide", "hidden");
            Destroy(gameObject);
        }
    }
}
