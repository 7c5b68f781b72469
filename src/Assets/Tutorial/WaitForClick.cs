/*
 * Base for waits that end on a tap; when enabled, it also spawns a "tap" particle where the tap
 * landed. The position is tried in order: a 3D raycast hit on the tapped object, then a 2D hit on
 * it for an orthographic main camera. After that comes the first UI raycast result under the
 * mouse, and finally the screen point pushed to the tapped object's depth. Subclasses subscribe to
 * Tappable events and call this method after recording the tap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    public abstract class WaitForClick : BaseInstruction
    {
        private readonly bool _playParticle;

        protected WaitForClick(bool playParticle = true)
        {
            _playParticle = playParticle;
        }

        protected virtual void ObjectWasTapped(Tappable tapped, Gesture gesture)
        {
            if (_playParticle)
            {
                Vector3? particlePosition = null;
                Ray ray = Camera.main.ScreenPointToRay(gesture.position);
                // Every hit along the ray is checked, so colliders in front of the tapped object
                // don't take the position.
                RaycastHit[] raycastHits = Physics.RaycastAll(ray, float.MaxValue);
                if (raycastHits != null && raycastHits.Length > 0)
                {
                    foreach (RaycastHit hit in raycastHits)
                    {
                        if (hit.collider.gameObject != tapped.gameObject)
                            continue;
                        particlePosition = hit.point;
                        break;
                    }
                }

                // 2D colliders are tried only for an orthographic main camera and only if no 3D
                // hit was found.
                if (Camera.main.orthographic && !particlePosition.HasValue)
                {
                    RaycastHit2D[] raycastHits2D = Physics2D.RaycastAll(ray.origin, ray.direction);
                    if (raycastHits2D != null && raycastHits2D.Length > 0)
                    {
                        foreach (RaycastHit2D hit in raycastHits2D)
                        {
                            if (hit.collider.gameObject != tapped.gameObject)
                                continue;
                            particlePosition = hit.point;
                            break;
                        }
                    }
                }

                if (!particlePosition.HasValue)
                {
                    // The UI check uses the mouse position, not the gesture position, and takes
                    // the first result whatever object it belongs to.
                    PointerEventData pointerData = new PointerEventData(EventSystem.current)
                    {
                        position = Input.mousePosition
                    };
                    List<RaycastResult> results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointerData, results);

                    if (results.Count > 0)
                    {
                        var result = results[0];
                        particlePosition = result.worldPosition;
                    }
                }

                if (!particlePosition.HasValue)
                {
                    // Depth is the z distance between camera and object: camera at z -10 and
                    // object at z 0 give 10, placing the point in the object's plane.
                    var mousePos3D = new Vector3(Input.mousePosition.x, Input.mousePosition.y,
                        Mathf.Abs(Camera.main.transform.position.z - tapped.transform.position.z));
                    particlePosition = Camera.main.ScreenToWorldPoint(mousePos3D);
                }

                App.Instance.ParticlesManager.SpawnParticles("tap", particlePosition.Value, Vector3.zero);
            }
        }
    }
}
