/*
 * Shows a speech bubble next to a target and runs its microphone prompt states. Each public Show
 * overload turns its target (a RectTransform, a world anchor seen through the main camera, or a
 * dialog actor) into an anchored position, sets _style, and passes both to the private Show(text,
 * position). That method sizes the bubble to its text, mirrors it by side, turns on the matching
 * tail and shifts the bubble so that tail lands on the position. SetState changes outline colours
 * and icon animations and resets the timer that Update uses to show a tap finger after 5 seconds
 * of waiting for a press. The Mic and TapFinger widgets are created lazily and are removed on
 * disable and destroy respectively.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;

namespace Dramevio.PreSchool {
    public class DialogBubble : LessonWidget {
        [SerializeField] private Image _image;
        [SerializeField] private Image _imageOutline;
        [SerializeField] private Image _tailOutline;
        /// <summary>
        /// Added on every side of the outline image, and used as the outline's horizontal shift so
        /// the outline stays centred around the bubble.
        /// </summary>
        [SerializeField] private float _outlineWidth;
        [SerializeField] private Text _text;
        [SerializeField] private ContentSizeFitter _textFitter;
        /// <summary>
        /// Padding around the text, added to the text size to give the bubble size.
        /// </summary>
        [SerializeField] private RectOffset _offesets;
        [SerializeField] private GameObject _leftDownTail;
        [SerializeField] private GameObject _rightDownTail;
        [SerializeField] private GameObject _leftTopTail;
        [SerializeField] private GameObject _rightTopTail;
        [SerializeField] private GameObject _leftCenterTail;
        [SerializeField] private GameObject _rightCenterTail;
        [SerializeField] private RectTransform _leftMic;
        [SerializeField] private RectTransform _rightMic;
        [SerializeField] private RectTransform _fingerAnchorLeftMic;
        [SerializeField] private RectTransform _fingerAnchorRightMic;
        [SerializeField] private Animator _iconsAnimator;
        [SerializeField] private Image _highlightImage;
        /// <summary>
        /// Extra bubble width kept free for the mic icon; the text is shifted by half of it away
        /// from the mic.
        /// </summary>
        [SerializeField] private float _micIconOffset;

        /// <summary>
        /// Null until CreateMicIfNotYet runs; reset to null by DestroyMic and OnDisable.
        /// </summary>
        private Mic _mic;
        /// <summary>
        /// Set by MicButtonWasPressed and polled by WaitMicButtonPressed.
        /// </summary>
        private bool _micButtonWasPressed;
        private Style _style;
        private State _state;
        private GameObject _tapFinger;
        private const float TimeBeforeShowTutorialFinger = 5f;
        /// <summary>
        /// Seconds since the last SetState; Update compares it with TimeBeforeShowTutorialFinger.
        /// </summary>
        private float _timeSinceLastState;

        /// <summary>
        /// Width limits for the text: wider text wraps at _maxTextLength, and narrower text widens
        /// the bubble only up to _minTextLength.
        /// </summary>
        [SerializeField] private float _minTextLength = 150f;
        [SerializeField] private float _maxTextLength = 700f;
        [SerializeField] private Color _listenColor = Color.white;
        [SerializeField] private Color _sayColor = Color.white;
        [SerializeField] private Color _acceptColor = Color.white;
        [SerializeField] private Color _rejectColor = Color.white;

        /// <summary>
        /// Animator trigger for each state; SetState plays "ear_show" for Listen and returns first,
        /// so the Listen entry is never passed to SetTrigger.
        /// </summary>
        private static readonly Dictionary<State, string> _stateTriggers = new Dictionary<State, string>() {
            { State.Listen, string.Empty },
            { State.WaitPress, "mic" },
            { State.Pressed, "tap" },
            { State.Accept, "accept" },
            { State.Reject, "reject" },
        };

        public enum State {
            Listen = 0,
            WaitPress = 1,
            Pressed = 2,
            Accept = 3,
            Reject = 4,
        }

        public enum Style {
            Left = 0,
            Right = 1,
            TopLeft = 2,
            TopRight = 3,
            TopCenterLeft = 4,
            TopCenterRight = 5,
        }

        /// <summary>
        /// Left, TopLeft and TopCenterLeft put the tail on the left; these bubbles grow to the
        /// right and put the mic and icons at the right-hand mic anchor.
        /// </summary>
        private bool _isLeft {
            get { return _style == Style.Left || _style == Style.TopLeft || _style == Style.TopCenterLeft; }
        }

        /// <summary>
        /// The mic end of the bubble, the same point the icons and the Mic widget are placed at.
        /// </summary>
        public Vector3 StarsPivot {
            get { return _isLeft ? _rightMic.position : _leftMic.position; }
        }

        /// <summary>
        /// CreateTapFinger does nothing while a finger exists, so calling it every frame after the
        /// 5 second wait still makes only one finger.
        /// </summary>
        protected void Update() {
            _timeSinceLastState += Time.deltaTime;
            if (_state == State.WaitPress && _timeSinceLastState > TimeBeforeShowTutorialFinger) {
                CreateTapFinger();
            }
        }

        public void Show(string text, RectTransform pivot, Style style) {
            _style = style;
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 pos = ScreenCoordsMath.MoveToRectTransform(pivot, rectTransform);
            Show(text, pos);
        }

        /// <summary>
        /// Projects the anchor pivot into viewport space (0..1) and maps it to coordinates centred
        /// on the main canvas. Example: v.x = 0.75 on a 1000 wide canvas gives 750 - 500 = 250.
        /// </summary>
        public void Show(string text, DialogBubbleAnchor anchor) {
            _style = anchor.BubbleStyle;
            Vector3 v = Camera.main.WorldToViewportPoint(anchor.PivotTransform.position);
            Canvas mainCanvas = Scene.Instance.Canvas;
            RectTransform mainCanvasRect = mainCanvas.GetComponent<RectTransform>();
            Vector2 pos = new Vector2(v.x * mainCanvasRect.sizeDelta.x - mainCanvasRect.sizeDelta.x * 0.5f, v.y * mainCanvasRect.sizeDelta.y - mainCanvasRect.sizeDelta.y * 0.5f);
            Show(text, pos);
        }

        /// <summary>
        /// A WorldSpace actor only logs an error and the bubble is not shown; ZoomLeft gives
        /// Style.Left and any other style gives Style.Right.
        /// </summary>
        public void Show(string text, GameObject actorGo) {
            _style = Style.Left;
            DialogActor actor = actorGo.GetComponent<DialogActor>();
            if (actor.Style == DialogActor.DialogActorStyle.WorldSpace) {
                Debug.LogError("Not implemented yet");
                return;
            }
            _style = actor.Style == DialogActor.DialogActorStyle.ZoomLeft ? Style.Left : Style.Right;
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 pos = ScreenCoordsMath.MoveToRectTransform(actor.BubbleRectTransform(), rectTransform);
            Show(text, pos);
        }

        private void Show(string text, Vector2 position) {
            _text.text = text;
            gameObject.SetActive(true);
            float micOffset = _micIconOffset;
            // PreferredSize is set first so that LayoutUtility measures the text's unwrapped
            // width.
            _textFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            Vector2 textSize = new Vector2(LayoutUtility.GetPreferredWidth(_text.rectTransform), LayoutUtility.GetPreferredHeight(_text.rectTransform));
            // Too wide: the width is fixed at the maximum so the text wraps, and the height is
            // measured again at that width. Example: preferred 900 with max 700 gives width 700
            // and the height of the wrapped lines.
            if (textSize.x > _maxTextLength) {
                _textFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                _text.rectTransform.sizeDelta = new Vector2(_maxTextLength, textSize.y);
                textSize = new Vector2(_maxTextLength, LayoutUtility.GetPreferredHeight(_text.rectTransform));
            } else if (textSize.x < _minTextLength) {
                textSize.x = _minTextLength;
            }
            // Example: text 300x40, padding left 20, right 20, top 10, bottom 10 and mic offset 60
            // give a 400x60 bubble.
            Vector2 bubbleSize = textSize + new Vector2(_offesets.left + _offesets.right + micOffset, _offesets.top + _offesets.bottom);
            // Pinning the image and outline to the tail-side edge makes the bubble grow away from
            // the tail as the text gets longer.
            if (_isLeft) {
                _image.rectTransform.pivot = new Vector2(0f, 0.5f);
                _image.rectTransform.anchorMin = new Vector2(0f, 0.5f);
                _image.rectTransform.anchorMax = new Vector2(0f, 0.5f);
                _imageOutline.rectTransform.pivot = new Vector2(0f, 0.5f);
                _imageOutline.rectTransform.anchorMin = new Vector2(0f, 0.5f);
                _imageOutline.rectTransform.anchorMax = new Vector2(0f, 0.5f);
            } else {
                _image.rectTransform.pivot = new Vector2(1f, 0.5f);
                _image.rectTransform.anchorMin = new Vector2(1f, 0.5f);
                _image.rectTransform.anchorMax = new Vector2(1f, 0.5f);
                _imageOutline.rectTransform.pivot = new Vector2(1f, 0.5f);
                _imageOutline.rectTransform.anchorMin = new Vector2(1f, 0.5f);
                _imageOutline.rectTransform.anchorMax = new Vector2(1f, 0.5f);
            }
            _image.rectTransform.sizeDelta = bubbleSize;
            _imageOutline.rectTransform.sizeDelta = bubbleSize + new Vector2(_outlineWidth, _outlineWidth) * 2f;
            // With the pivot on the edge, the outline is 2w larger and moved w outward, so it
            // sticks out by w on both sides. Example: w = 4 on the left side puts its edges at -4
            // and size + 4.
            _imageOutline.rectTransform.anchoredPosition = new Vector2(_isLeft ? -_outlineWidth : _outlineWidth, 0f);
            _text.rectTransform.anchoredPosition = new Vector2(_isLeft ? -_micIconOffset * 0.5f : _micIconOffset * 0.5f, 0f);
            RectTransform rectTransform = GetComponent<RectTransform>();
            // The bubble origin is placed at the target first; the offset from the chosen tail to
            // that origin is then added below, so the tail, not the origin, ends on the target.
            rectTransform.anchoredPosition = position;
            Transform pivot = GetAndEnablePivot();
            Vector3 offset = rectTransform.position - pivot.position;
            RectTransform pivotRect = pivot as RectTransform;
            // The tail outline copies the layout of the active tail and is then pushed 15 units,
            // scaled by its own scale: sideways for Left and Right, upward for the top styles.
            if (pivotRect != null) {
                RectTransform tail = _tailOutline.rectTransform;
                tail.pivot = pivotRect.pivot;
                tail.anchorMin = pivotRect.anchorMin;
                tail.anchorMax = pivotRect.anchorMax;
                tail.position = pivotRect.position;
                tail.localScale = pivotRect.localScale;
                tail.localRotation = pivotRect.localRotation;
                if (_style == Style.Left || _style == Style.Right) {
                    tail.anchoredPosition += new Vector2(15f * tail.localScale.x, 0f);
                } else {
                    tail.anchoredPosition += new Vector2(0f, 15f * tail.localScale.y);
                }
            }
            rectTransform.position += offset;
            // Keeps the state icons on the mic end after the bubble has moved.
            _iconsAnimator.transform.position = _isLeft ? _rightMic.position : _leftMic.position;
        }

        /// <summary>
        /// Turns off all six tails and turns on only the one for _style, so a restyled bubble never
        /// shows two tails; the returned transform is the point the bubble is moved to.
        /// </summary>
        public Transform GetAndEnablePivot() {
            _leftDownTail.SetActive(false);
            _rightDownTail.SetActive(false);
            _leftTopTail.SetActive(false);
            _rightTopTail.SetActive(false);
            _leftCenterTail.SetActive(false);
            _rightCenterTail.SetActive(false);
            Transform pivot = null;
            switch (_style) {
                case Style.Left:
                    pivot = _leftDownTail.transform;
                    break;
                case Style.Right:
                    pivot = _rightDownTail.transform;
                    break;
                case Style.TopLeft:
                    pivot = _leftTopTail.transform;
                    break;
                case Style.TopRight:
                    pivot = _rightTopTail.transform;
                    break;
                case Style.TopCenterLeft:
                    pivot = _leftCenterTail.transform;
                    break;
                case Style.TopCenterRight:
                    pivot = _rightCenterTail.transform;
                    break;
            }
            pivot.gameObject.SetActive(true);
            return pivot;
        }

        /// <summary>
        /// Returns the same Mic on each call until DestroyMic or OnDisable clears it.
        /// </summary>
        public Mic ShowMic() {
            CreateMicIfNotYet();
            _mic.gameObject.SetActive(true);
            return _mic;
        }

        public void DestroyMic() {
            if (_mic == null) {
                return;
            }
            Destroy(_mic.gameObject);
            _mic = null;
        }

        /// <summary>
        /// The mic is created hidden at the mic end and scaled to 1/2.5 = 0.4; ShowMic makes it
        /// visible.
        /// </summary>
        private void CreateMicIfNotYet() {
            if (_mic != null) {
                return;
            }
            _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
            _mic.gameObject.SetActive(false);
            _mic.transform.position = _isLeft ? _rightMic.position : _leftMic.position;
            _mic.SetLocalScale(Vector3.one / 2.5f);
        }

        /// <summary>
        /// Disabling removes the mic, so the next ShowMic creates a new one; the tap finger is
        /// removed only by SetState or OnDestroy.
        /// </summary>
        protected void OnDisable() {
            if (_mic != null) {
                Destroy(_mic.gameObject);
                _mic = null;
            }
        }

        /// <summary>
        /// Resets the wait timer and recolours the outline. Listen plays "ear_show" and returns
        /// before any tap-finger handling. Other states fire their trigger; any state except
        /// WaitPress removes the finger. WaitPress shows it at once only when the tutorial flag is
        /// set, and then clears the flag so this happens once.
        /// </summary>
        public void SetState(State state) {
            _state = state;
            _timeSinceLastState = 0f;
            SetStateColors(state);
            if (state == State.Listen) {
                _iconsAnimator.Play("ear_show");
                return;
            }
            _iconsAnimator.SetTrigger(_stateTriggers[state]);
            if (state != State.WaitPress) {
                DestroyTapFinger();
            } else if (LessonTutorialStepDragDrop.MustShowDialogMicFinger) {
                CreateTapFinger();
                LessonTutorialStepDragDrop.MustShowDialogMicFinger = false;
            }
        }

        /// <summary>
        /// WaitPress and Pressed share _sayColor; outline and tail fade over 0.3 seconds, ignoring
        /// time scale and including alpha.
        /// </summary>
        public void SetStateColors(State state) {
            Color color = _listenColor;
            switch (state) {
                case State.Listen:
                    color = _listenColor;
                    break;
                case State.WaitPress:
                    color = _sayColor;
                    break;
                case State.Pressed:
                    color = _sayColor;
                    break;
                case State.Accept:
                    color = _acceptColor;
                    break;
                case State.Reject:
                    color = _rejectColor;
                    break;
            }
            _imageOutline.CrossFadeColor(color, 0.3f, true, true);
            _tailOutline.CrossFadeColor(color, 0.3f, true, true);
        }

        public void MicButtonWasPressed() {
            _micButtonWasPressed = true;
        }

        /// <summary>
        /// Clears the flag and then yields once per frame until MicButtonWasPressed sets it, so a
        /// press made before the wait starts does not count.
        /// </summary>
        public IEnumerator WaitMicButtonPressed() {
            _micButtonWasPressed = false;
            while (!_micButtonWasPressed) {
                yield return null;
            }
        }

        /// <summary>
        /// Only one finger exists at a time; for right-side styles it is mirrored with x scale -1
        /// and placed at the finger anchor for the left mic.
        /// </summary>
        public void CreateTapFinger() {
            if (_tapFinger != null) {
                return;
            }
            _tapFinger = LocalUIObjects.Instance.CreateWidget<TapFinger>().gameObject;
            _tapFinger.transform.localScale = new Vector3(_isLeft ? 1f : -1f, 1f, 1f);
            _tapFinger.transform.position = _isLeft ? _fingerAnchorRightMic.position : _fingerAnchorLeftMic.position;
        }

        public void DestroyTapFinger() {
            if (_tapFinger != null) {
                Destroy(_tapFinger);
                _tapFinger = null;
            }
        }

        /// <summary>
        /// Also removes the finger when the bubble is destroyed while still in WaitPress.
        /// </summary>
        protected void OnDestroy() {
            DestroyTapFinger();
        }
    }
}
