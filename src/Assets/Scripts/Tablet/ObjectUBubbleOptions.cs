/*
 * Holds per-object inspector settings for a UBubble: the microphone side, the bubble style and the
 * pivot transform, all exposed through read-only properties.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class ObjectUBubbleOptions : MonoBehaviour
    {
        [ShowBoolAsPopUp("Bubble mic pos","Right","Left")]
        [SerializeField] private bool _bubbleMicIsLeft;
        [SerializeField] private UBubble.Styles _bubbleStyle;
        [SerializeField] private Transform _bubblePivot;

        public bool BubbleMicIsLeft { get { return _bubbleMicIsLeft; } }
        public UBubble.Styles BubbleStyle { get { return _bubbleStyle; } }
        public Transform BubblePivot { get { return _bubblePivot; } }
    }
}
