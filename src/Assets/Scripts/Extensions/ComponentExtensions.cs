using UnityEngine;

public static class ComponentExtensions
{
    public static RectTransform rectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }
}
