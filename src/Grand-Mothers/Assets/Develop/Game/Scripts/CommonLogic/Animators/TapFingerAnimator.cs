/*
 * Loops a tap hint by pulsing the finger's scale. Start launches a coroutine that shrinks the
 * finger to the base zoom-out scale over 0.3 seconds, grows it back over 0.5 seconds and then
 * starts itself again.
 */
using UnityEngine;

namespace Dramevio.Preschool.Widget.Finger
{
    public class TapFingerAnimator : BaseFingerAnimator
    {
        void Start()
        {
            StartCoroutine(Animation());
        }
        
        System.Collections.IEnumerator Animation()
        {
            transform.localScale = Vector2.one;

            var timePased = 0f;
            while (timePased < 0.3f)
            {
                var coef = Mathf.Clamp01(timePased / 0.3f);
                transform.localScale = Vector2.Lerp(Vector2.one, new Vector2(ZoomOutScale, ZoomOutScale), coef);
                timePased += Time.deltaTime;
                yield return null;
            }

            timePased = 0f;

            while (timePased < 0.5f)
            {
                var coef = Mathf.Clamp01(timePased / 0.5f);
                transform.localScale = Vector2.Lerp(new Vector2(ZoomOutScale, ZoomOutScale), Vector2.one, coef);
                timePased += Time.deltaTime;
                yield return null;
            }

            transform.localScale = Vector2.one;

            // Each new coroutine begins from full scale, so the pulse repeats roughly every 0.8
            // seconds while the object is active.
            StartCoroutine(Animation());
        }
    }
}
