/*
 * Loops a tap hint by scaling from 1 down to ZoomOutScale over 0.3 seconds and back over 0.5
 * seconds, starting in Start.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool.Widget.Finger {
    public class TapFingerAnimator : BaseFingerAnimator {
        private void Start() {
            StartCoroutine(Animation());
        }

        private IEnumerator Animation() {
            transform.localScale = Vector2.one;
            float timePased = 0;
            while (timePased < 0.3f) {
                float coef = Mathf.Clamp01(timePased / 0.3f);
                transform.localScale = Vector2.Lerp(Vector2.one, new Vector2(ZoomOutScale, ZoomOutScale), coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            timePased = 0;
            while (timePased < 0.5f) {
                float coef = Mathf.Clamp01(timePased / 0.5f);
                transform.localScale = Vector2.Lerp(new Vector2(ZoomOutScale, ZoomOutScale), Vector2.one, coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            // Snaps back to full scale because the last frame of the lerp can stop short, then
            // starts the next cycle.
            transform.localScale = Vector2.one;
            StartCoroutine(Animation());
        }
    }
}
