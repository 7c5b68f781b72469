using UnityEngine;

/// <summary>Marks the content object of a Zoomer container.</summary>
public class TransformInContainer : MonoBehaviour
{
}
