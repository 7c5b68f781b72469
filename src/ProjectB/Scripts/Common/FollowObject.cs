/*
 * Each frame snaps this object to the target's world position and rotation while keeping its own
 * parent and local scale.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [SerializeField]
    private Transform _objectToFollow;

    private void Update()
    {
        var ralativeScale = transform.localScale;
        var relativeParent = transform.parent;

        // Setting parent keeps world pose, so zeroing local values afterwards places the object
        // exactly on the target; restoring the parent then keeps that pose.
        transform.parent = _objectToFollow;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        transform.localPosition = new Vector3(0, 0, 0);

        transform.parent = relativeParent;
        transform.localScale = ralativeScale;
    }
}
