/*
 * Loops a tap hint by turning the Z angle from 70 to 90 degrees over 0.2 seconds and back over 0.5
 * seconds, starting in Start.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool {
    public class TapDialogMicAnimator : MonoBehaviour {
        private void Start() {
            StartCoroutine(Animation());
        }

        private IEnumerator Animation() {
            transform.localEulerAngles = new Vector3(0, 0, 70);
            float timePased = 0;
            while (timePased < 0.2f) {
                float coef = Mathf.Clamp01(timePased / 0.2f);
                transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 70), new Vector3(0, 0, 90), coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            timePased = 0;
            while (timePased < 0.5f) {
                float coef = Mathf.Clamp01(timePased / 0.5f);
                transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 90), new Vector3(0, 0, 70), coef);
                timePased += Time.deltaTime;
                yield return null;
            }
            // Snaps to 70 degrees because the last frame of the lerp can stop short, then starts
            // the next cycle.
            transform.localEulerAngles = new Vector3(0, 0, 70);
            StartCoroutine(Animation());
        }
    }
}
