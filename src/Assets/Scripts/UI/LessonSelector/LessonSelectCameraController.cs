using UnityEngine;

public class LessonSelectCameraController : MonoBehaviour
{
    private const float SPRING_STRENGTH = 8f;

    [SerializeField] private Transform[] _backgroundObjects;

    private float _maxX;
    private float _planeZ;
    private float? _targetX;

    public bool InputLocked { get; set; }

    private void OnEnable()
    {
        EasyTouch.On_DragEnd += OnDragEnd;
    }

    private void OnDisable()
    {
        EasyTouch.On_DragEnd -= OnDragEnd;
    }

    public void Init(float maxX, float z)
    {
        _maxX = maxX;
        _planeZ = z;
    }

    public void UpdateCameraMaxPosition(float maxX)
    {
        _maxX = maxX;
    }

    public void SetCameraPos(float x, bool moveSmoothly = true)
    {
        x = Mathf.Clamp(x, Mathf.Min(0f, _maxX), _maxX);
        _targetX = moveSmoothly ? x : (float?)null;
        if (!moveSmoothly)
        {
            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        }
    }

    public void RepositionBackgroundObjects()
    {
        foreach (var background in _backgroundObjects)
        {
            background.position = new Vector3(transform.position.x, background.position.y, background.position.z);
        }
    }

    private void OnDragEnd(Gesture gesture)
    {
        if (InputLocked || Camera.main == null)
        {
            return;
        }
        float depth = _planeZ - Camera.main.transform.position.z;
        var from = Camera.main.ScreenToWorldPoint(new Vector3(gesture.startPosition.x, gesture.startPosition.y, depth));
        var to = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, depth));
        SetCameraPos(transform.position.x + from.x - to.x);
    }

    private void Update()
    {
        if (_targetX == null)
        {
            return;
        }
        float x = SpringMath.SpringLerp(transform.position.x, _targetX.Value, SPRING_STRENGTH, Time.deltaTime);
        if (Mathf.Abs(x - _targetX.Value) < 0.01f)
        {
            x = _targetX.Value;
            _targetX = null;
        }
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }
}
