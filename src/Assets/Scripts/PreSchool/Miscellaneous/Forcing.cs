/*
 * Pushes a chosen rigidbody away from the main camera when it is tapped, using the EasyTouch
 * simple tap event subscribed in Start and released in OnDestroy.
 */
using UnityEngine;

public class Forcing : MonoBehaviour
{
    [SerializeField]
    Rigidbody _targetBody;

    [SerializeField]
    float _force = 50f;

	void Start ()
    {
        EasyTouch.On_SimpleTap += OnPress;
    }

    /// <summary>
    /// The force is the unit direction from camera to body times _force; a camera at the origin and
    /// a body at (0, 0, 10) give (0, 0, 50).
    /// </summary>
    private void OnPress(Gesture gest)
    {
        if (gest.pickedObject != null && gest.pickedObject == _targetBody.gameObject)
        {
            var dir = Vector3.Normalize(_targetBody.transform.position - Camera.main.transform.position);
            var force = dir * _force;
            _targetBody.AddForce(force);
        }
    }

    void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= OnPress;
    }
}
