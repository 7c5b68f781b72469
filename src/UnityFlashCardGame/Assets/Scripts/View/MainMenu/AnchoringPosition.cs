/*
 * Moves the object onto the camera ray through _anchors, given in percent of the viewport (50,100
 * is top centre), at a distance equal to its z at Awake.
 */
using UnityEngine;

public class AnchoringPosition : MonoBehaviour
{
    [SerializeField]
    private Vector2 _anchors = Vector2.zero;

    private float _baseZ;

    public void Awake()
    {
        _baseZ = transform.position.z;
    }
    public void UpdatePosition(Camera mainCamera)
    {
        Ray ray = mainCamera.ViewportPointToRay(new Vector3(_anchors.x / 100f, _anchors.y / 100f));
        print("Camera.main = " + Camera.main.gameObject.name);
        transform.position = ray.GetPoint(_baseZ);
    }
}
