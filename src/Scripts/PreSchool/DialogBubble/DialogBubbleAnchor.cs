/*
 * Scene marker that gives DialogBubble a bubble style and a world pivot; with no pivot assigned,
 * the anchor's own transform is used.
 */
using UnityEngine;

namespace Dramevio.PreSchool {
    public class DialogBubbleAnchor : MonoBehaviour {
        [SerializeField] private Transform _pivotTransform;
        [SerializeField] private DialogBubble.Style _bubbleStyle;

        public DialogBubble.Style BubbleStyle {
            get { return _bubbleStyle; }
        }

        public Transform PivotTransform {
            get { return _pivotTransform != null ? _pivotTransform : transform; }
        }
    }
}
