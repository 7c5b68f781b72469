/*
 * Horizontal scrolling camera moved by mouse or touch drags, whose points are projected onto a
 * plane. Awake registers the singleton and pins the camera to x 0. Init must then set the scroll
 * limit and the drag plane; until it runs, the limit is 0. Each frame reads input unless locked,
 * then applies momentum to the x position, clamped to [0, max].
 */
using UnityEngine;

namespace Dramevio.PreSchool.Review
{
    [RequireComponent(typeof(Camera))]
    public class ReviewCamera : MonoBehaviour
    {
        private float _cameraMaxPos = 0;

        private const float SWIPE_THRESHOLD = 0.2f;

        public static ReviewCamera Instance { get; private set; }

        private Plane _dragPlane;
        private float _prevPlanePos;

        private float _momentum = 0f;

        private bool _dragging;

        private float _swipePath = 0f;

        private bool _inputLocked = false;

        private bool InputLocked
        {
            get
            {
                return _inputLocked || App.Instance.InputBlocker.IsBlocked;
            }
            set
            {
                // Changing the lock drops any drag in progress, so a swipe cut off by locking ends
                // its drag state.
                if (_inputLocked == value)
                    return;

                _dragging = false;
                _inputLocked = value;
            }
        }

        private void Awake()
        {
            Instance = this;

            SetCameraPos(0);
        }

        public void Init(float camMaxPosX, float dragPlaneZ)
        {
            _cameraMaxPos = camMaxPosX;

            _dragPlane = new Plane(Vector3.forward, transform.position.z - dragPlaneZ);
        }

        private void OnMouseDown()
        {
            _momentum = 0;
            _swipePath = 0;
            _prevPlanePos = CalcPosOnPlane();
        }

        private void OnMouse()
        {
            float planePos = CalcPosOnPlane();
            // Previous minus current means a finger moving right gives a negative delta, moving
            // the camera left so the content follows the finger.
            float delta = _prevPlanePos - planePos;

            _swipePath += delta;

            if (_dragging)
                OnDrag(delta);
            else if (Mathf.Abs(_swipePath) >= SWIPE_THRESHOLD)
                OnStartDrag();

            _prevPlanePos = CalcPosOnPlane();
        }

        private void OnMouseUp()
        {
            if (_dragging)
                OnEndDrag();
            else
                OnClick();
        }

        private void OnStartDrag()
        {
            _dragging = true;
        }

        private void OnDrag(float delta)
        {
            // Lerp with 0.67 adds 0.67 of the delta: momentum 0 and delta 0.3 give 0.201.
            _momentum = Mathf.Lerp(_momentum, _momentum + delta, 0.67f);
        }

        private void OnEndDrag()
        {
            _dragging = false;
        }

        private void OnClick() { }

        private float CalcPosOnPlane()
        {
            Camera cam = GetComponent<Camera>();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            float dist;

            // A ray that misses the plane yields 0.
            if (_dragPlane.Raycast(ray, out dist))
                return ray.GetPoint(dist).x;
            else
                return 0f;
        }

        private void UpdateInput()
        {
            if (Input.GetMouseButtonDown(0))
                OnMouseDown();
            else if (Input.GetMouseButton(0))
                OnMouse();
            else if (Input.GetMouseButtonUp(0))
                OnMouseUp();
        }

        private void UpdateDrag()
        {
            SpringMath.SpringDampen(ref _momentum, 9f, Time.deltaTime);

            // Runs even while input is locked, so motion from an earlier drag continues to play
            // out.
            SetCameraPos(transform.localPosition.x + _momentum);
        }

        public void Update()
        {
            if (!InputLocked)
                UpdateInput();

            UpdateDrag();
        }

        public void SetCameraPos(float x)
        {
            // Only x changes and is clamped; y and z stay where they are.
            Vector3 pos = new Vector3(Mathf.Clamp(x, 0f, _cameraMaxPos), transform.position.y, transform.position.z);
            transform.position = pos;
        }
    }
}
