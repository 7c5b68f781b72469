using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(Button))]
public class ImageFader : MonoBehaviour
{
    public void FadeIn(float time, float alpha)
    {
        StopAllCoroutines();
        StartCoroutine(Fade(time, alpha));
    }

    public void FadeOut(float time, float alpha)
    {
        FadeIn(time, alpha);
    }

    private IEnumerator Fade(float time, float alpha)
    {
        var image = GetComponent<Image>();
        Color color = image.color;
        float from = color.a;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, alpha, t / time);
            image.color = color;
            yield return null;
        }
        color.a = alpha;
        image.color = color;
    }
}
