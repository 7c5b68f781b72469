/*
 * Moves this object to the point where a drag's screen ray hits the feeding_plane layer, and
 * disables its sphere collider while the drag lasts. The handlers subscribe to EasyTouch's global
 * drag events in Start and unsubscribe in OnDestroy, so any drag on screen moves this object.
 */
using UnityEngine;

public class ObjectDrag : MonoBehaviour
{
    const string COLLIDER_LAYER_NAME = "feeding_plane";

    Camera _camera;

    [SerializeField]SphereCollider _col;

    void Start()
    {
        _camera = Camera.main;
        EasyTouch.On_DragStart += OnDragStart;
        EasyTouch.On_Drag += OnDrag;
        EasyTouch.On_DragEnd += OnDragEnd;
    }
    void OnDestroy()
    {
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_Drag -= OnDrag;
        EasyTouch.On_DragEnd -= OnDragEnd;
    }
    void OnDragStart(Gesture gesture) { OnDragStart(); }
    void OnDrag(Gesture gesture) { OnDrag(gesture.position); }
    void OnDragEnd(Gesture gesture) { OnDragEnd(); }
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
        // When the ray misses that layer the object stays where it was.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
        {
            transform.position = hit.point;
        }
    }
}
