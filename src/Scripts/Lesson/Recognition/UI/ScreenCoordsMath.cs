using UnityEngine;

/// <summary>Screen rectangles of UI elements and world bounds (overlay canvas: world = screen units).</summary>
public static class ScreenCoordsMath
{
    public static Rect BoundsToScreenRect(RectTransform rectTransform, Vector2 anchoredPosition)
    {
        Vector2 center = rectTransform.parent.TransformPoint(anchoredPosition);
        Vector2 size = Vector2.Scale(rectTransform.rect.size, rectTransform.lossyScale);
        return new Rect(center - size / 2f, size);
    }

    public static Rect BoundsToScreenRect(Bounds bounds)
    {
        Vector3 min = Camera.main.WorldToScreenPoint(bounds.min);
        Vector3 max = Camera.main.WorldToScreenPoint(bounds.max);
        return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
    }

    /// <summary>The anchored position that puts self where the pivot is.</summary>
    public static Vector2 MoveToRectTransform(RectTransform pivot, RectTransform self)
    {
        return self.parent.InverseTransformPoint(pivot.position);
    }
}
