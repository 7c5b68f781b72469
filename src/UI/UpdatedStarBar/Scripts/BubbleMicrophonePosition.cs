/*
 * Holds the inspector choice of which side a bubble's microphone sits on, defaulting to Right and
 * exposed read-only.
 */
using UnityEngine;

public class BubbleMicrophonePosition : MonoBehaviour
{
    public enum BubbleMicPos
    {
        Left,
        Right
    }

    [SerializeField] BubbleMicPos _micPosition = BubbleMicPos.Right;

    public BubbleMicPos MicPosition
    {
        get { return _micPosition; }
    }
}
