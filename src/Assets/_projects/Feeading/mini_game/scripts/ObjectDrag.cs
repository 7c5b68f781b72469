using UnityEngine;

public class ObjectDrag : MonoBehaviour
{
    const string COLLIDER_LAYER_NAME = "feeding_plane";

    Camera _camera;

    [SerializeField]SphereCollider _col;

    void Start()
    {
        _camera = Camera.main;
    }
    public void OnDragStart()
    {
        _col.enabled = false;
    }
    public void OnDragEnd()
    {
        _col.enabled = true;
    }
    public void OnDrag(Vector2 position)
    {

        RaycastHit hit;
        Ray ray = _camera.ScreenPointToRay(position);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
        {
            transform.position = hit.point;
        }
    }
}
