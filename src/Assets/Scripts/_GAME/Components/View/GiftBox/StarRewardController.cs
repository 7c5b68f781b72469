/*
 * Exposes the world position of the star reward's plus marker.
 */
using UnityEngine;

public class StarRewardController : MonoBehaviour
{
    [SerializeField] private Transform _plusTransform;

    public Vector3 PlusPosition
    {
        get
        {
            return _plusTransform.position;
        }
    }
}
