/*
 * Base class for finger hint animators, sharing the 0.8 pressed scale.
 */
using UnityEngine;

namespace Dramevio.PreSchool.Widget.Finger {
    [RequireComponent(typeof(RectTransform))]
    public abstract class BaseFingerAnimator : MonoBehaviour {
        protected static float ZoomOutScale {
            get { return 0.8f; }
        }
    }
}
