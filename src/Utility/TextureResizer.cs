/*
 * Scales a texture by blitting it into a temporary render texture of the target size with bilinear
 * filtering, then reading the pixels back into a new RGB24 texture.
 */
using UnityEngine;

public class TextureResizer
{
    public TextureResizer()
    {

    }

    public static Texture2D Resize(Texture2D origTex, int newWidth, int newHeight)
    {
        origTex.filterMode = FilterMode.Bilinear;
        var previous = RenderTexture.GetTemporary(newWidth, newHeight, 0);
        previous.filterMode = FilterMode.Bilinear;
        RenderTexture.active = previous;
        Graphics.Blit(origTex, previous);
        var resized = new Texture2D(previous.width, previous.height, TextureFormat.RGB24, false);
        resized.filterMode = FilterMode.Bilinear;
        resized.ReadPixels(new Rect(0, 0, previous.width, previous.height), 0, 0);
        resized.Apply();
        // Clears the active target before the temporary texture is released.
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(previous);
        return resized;
    }
}
