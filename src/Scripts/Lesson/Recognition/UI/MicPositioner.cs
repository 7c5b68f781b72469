/*
 * Places the microphone widget beside a target so that it stays on screen. Assigning Target, which
 * Start also does with the inspector value, tags the widget with the target. It then tries eight
 * points on a circle around the widget's current anchored position. Of the points that fit inside
 * the padded screen, the one farthest from the fox's screen center wins when a fox exists;
 * otherwise the one nearest the anchored origin wins. If no point fits, the widget is pushed back
 * onto the screen.
 */
using System;
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine.Assertions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class MicPositioner : MonoBehaviour
{
    [SerializeField]
    private Transform _target;
    private RectTransform _rectTransform;

    private float _radius;
    private float _targetPadding;

    [SerializeField]
    private float _screenPaddingTop = 70;
    [SerializeField]
    private float _screenPaddingLeft = 50;
    [SerializeField]
    private float _screenPaddingRight = 50;
    [SerializeField]
    private float _screenPaddingBottom = 50;

    [Range(0, 1)]
    [SerializeField]
    private float _overlapTarget = 0.1f; // 1.0f - fully inside.

    public Transform Target
    { 
        set
        {
            _target = value;

            if (_target != null)
                Position();
        }
    }

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // The radius is half the widget's width and is read only once, here.
        _radius = _rectTransform.sizeDelta.x / 2;
    }

    private void Start()
    {
        Target = _target;
    }

    private Vector2 CenterScreenPoint(Vector2 desiredAnchoredPosition)
    {
        return ScreenCoordsMath.BoundsToScreenRect(_rectTransform, desiredAnchoredPosition).center;
    }
         
    private void Position()
    {
        var prefabsContainer = Scene.Instance.Canvas;
        ObjectTagger.Tag(prefabsContainer, _rectTransform, _target.transform);

        // Fox is priority
        Vector2 focusPos = Vector2.zero;

        var foxBounds = FoxController.Instance.Fox;
        Vector2? focusObject = null;
        if (foxBounds != null)
        {
            var pos = ScreenCoordsMath.BoundsToScreenRect(foxBounds.GetComponent<FoxBounds>().Bounds).center;
            focusObject = pos;
        }

        // The search radius is the widget radius plus padding, plus the diagonal of the target
        // renderer's screen rect if there is a renderer, then shrunk by _overlapTarget. With
        // radius 60, no padding, diagonal 200 and overlap 0.1, this gives (60+200)*0.9 = 234.
        float minDistToTarget= _radius + _targetPadding; // circle1Radius + circle2Radius;  /* Not overlap */
        var targetRenderer = _target.GetComponent<Renderer>();
        if (targetRenderer)
        {
            var r1 = ScreenCoordsMath.BoundsToScreenRect(targetRenderer.bounds);
            minDistToTarget += (float) Math.Sqrt(r1.size.x * r1.size.x + r1.size.y * r1.size.y);
        }
        minDistToTarget *= 1.0f - _overlapTarget;

        var targetAnchoredPosition = _rectTransform.anchoredPosition;

        PositionAndDistance? selectedPosition = null;
        for (int i = 0; i < 8; i++)
        {
            // i from 0 to 7 gives angles of 0, 45, ... 315 degrees.
            float angle = Mathf.PI / 4f * i;
            var p = new PositionAndDistance();

            p.Position = new Vector2((targetAnchoredPosition.x + minDistToTarget * Mathf.Cos(angle)), 
                                     (targetAnchoredPosition.y + minDistToTarget * Mathf.Sin(angle)));

            if (StayInScreen.WillStayInScreen(gameObject.GetComponent<RectTransform>(), p.Position, 
                _screenPaddingTop, _screenPaddingLeft, _screenPaddingRight, _screenPaddingBottom))
            {
                var checkBetter = true;
                if (focusObject.HasValue)
                {
                    p.Distance = Vector2.Distance(CenterScreenPoint(p.Position), focusObject.Value);
                    // The first fitting point is always kept, and later ones replace it only when
                    // strictly better, so ties keep the earlier angle.
                    if (selectedPosition.HasValue)
                        checkBetter = p.Distance > selectedPosition.Value.Distance; // farther than better
                }
                else // priority "left-bottom" corner
                {
                    // Without a fox, distance is measured in anchored coordinates to (0,0), not in
                    // screen space.
                    p.Distance = Vector2.Distance(p.Position, focusPos);
                    if (selectedPosition.HasValue)
                        checkBetter = p.Distance < selectedPosition.Value.Distance; // closer than better
                }

                if (checkBetter)
                    selectedPosition = p;
            }
        }

        if (!selectedPosition.HasValue)
        {
            Debug.LogWarning("Could not find good Mic position");
            StayInScreen.ReturnToScreen(_rectTransform, _screenPaddingTop, _screenPaddingLeft, _screenPaddingRight, _screenPaddingBottom); 
        }
        else
            _rectTransform.anchoredPosition = selectedPosition.Value.Position;

    }

    struct PositionAndDistance
    {
        public Vector2 Position;
        public float Distance;
    }
}
