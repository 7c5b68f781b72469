using UnityEngine;

public static class CanvasExtensions
{
    /// <summary>Position of a world point (seen by camera; null: a screen point) in the canvas' local space.</summary>
    public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition, Camera camera)
    {
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, worldPosition);
        Camera canvasCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.rectTransform(), screenPoint, canvasCamera, out local);
        return local;
    }

    public static Vector2 RectTransformToCanvas(this Canvas canvas, RectTransform rectTransform)
    {
        return canvas.rectTransform().InverseTransformPoint(rectTransform.position);
    }
}
