using UnityEngine;

/// <summary>Keeps a UI element inside the screen less the paddings.</summary>
public static class StayInScreen
{
    public static bool WillStayInScreen(RectTransform rectTransform, Vector2 anchoredPosition, float top, float left, float right, float bottom)
    {
        Rect rect = ScreenCoordsMath.BoundsToScreenRect(rectTransform, anchoredPosition);
        return rect.xMin >= left && rect.yMin >= bottom && rect.xMax <= Screen.width - right && rect.yMax <= Screen.height - top;
    }

    public static void ReturnToScreen(RectTransform rectTransform, float top, float left, float right, float bottom)
    {
        Rect rect = ScreenCoordsMath.BoundsToScreenRect(rectTransform, rectTransform.anchoredPosition);
        float dx = Mathf.Max(0f, left - rect.xMin) - Mathf.Max(0f, rect.xMax - (Screen.width - right));
        float dy = Mathf.Max(0f, bottom - rect.yMin) - Mathf.Max(0f, rect.yMax - (Screen.height - top));
        rectTransform.anchoredPosition += new Vector2(dx, dy) / rectTransform.lossyScale.x;
    }
}
