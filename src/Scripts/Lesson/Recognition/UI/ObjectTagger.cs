using UnityEngine;

/// <summary>Places a UI element over a world object, once (Tag) or every frame (Follow).</summary>
public class ObjectTagger : MonoBehaviour
{
    private Canvas _canvas;
    private Transform _target;
    private Camera _camera;

    public static void Tag(Canvas canvas, RectTransform rectTransform, Transform target)
    {
        rectTransform.anchoredPosition = canvas.WorldToCanvas(target.position, Camera.main);
    }

    public void Follow(Canvas canvas, Transform target, Camera camera)
    {
        _canvas = canvas;
        _target = target;
        _camera = camera;
    }

    private void LateUpdate()
    {
        if (_target != null)
            this.rectTransform().anchoredPosition = _canvas.WorldToCanvas(_target.position, _camera);
    }
}
