/*
 * Moves a camera onto the local position and rotation stored in an object's CameraZoomParams, one
 * frame per MoveNext, and can later move it back. The constructor records the camera's local pose
 * and builds the zoom-in enumerator. No movement happens until MoveNext is first called.
 * RestoreCameraPosition returns a fresh enumerator for the way back, and ResetCameraImmediately
 * snaps to the recorded pose without animating.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WaitCameraZoomOnObject : BaseInstruction
    {
        private System.Collections.IEnumerator _ienumerator;

        private const float Duration = 0.8f;

        private CameraZoomParams zoomParams;

        Vector3 _oldPos;
        Quaternion _oldRotation;

        /// <summary>Camera that is zoomed out</summary>
        Camera _camera;

        public WaitCameraZoomOnObject(InteractiveObject obj, Camera cam)
        {
            _camera = cam;

            Transform transform = obj.GameObject.transform;
            zoomParams = transform.GetComponent<CameraZoomParams>();

            if (zoomParams)
            {
                // ZoomIn is not itself an iterator, so it records the old pose now, at
                // construction; only the returned MoveCamera iterator is deferred.
                _ienumerator = ZoomIn(cam.transform, zoomParams.Duration);
            }
            else
                throw new System.NotImplementedException("Object must have CameraObjectZoom component");
        }

        /// <summary>Restore camera after zoomed out</summary>
        public System.Collections.IEnumerator RestoreCameraPosition()
        {
            // Starts from wherever the camera is when this is called and returns to the pose
            // recorded at construction, over the zoom params' duration.
            return ZoomOut(_camera.transform, zoomParams.Duration);
        }

        public override bool MoveNext()
        {
            return _ienumerator.MoveNext();
        }

        public override void Reset()
        {
            _ienumerator.Reset();
        }

        /// <summary>Camera reset without zoom out instruction</summary>
        public void ResetCameraImmediately()
        {
            _camera.transform.localPosition = _oldPos;
            _camera.transform.localRotation = _oldRotation;
        }

        static float Law(float t)
        {
            float s = Mathf.Sin(t * Mathf.PI / 2);
            return Mathf.Pow(s, 5);
        }

        System.Collections.IEnumerator ZoomIn(Transform cameraTransform, float duration)
        {
            _oldPos = cameraTransform.localPosition;
            _oldRotation = cameraTransform.localRotation;

            return MoveCamera(cameraTransform, duration, _oldPos, zoomParams.LocalPosition, _oldRotation, Quaternion.Euler(zoomParams.LocalRotation));
        }

        System.Collections.IEnumerator ZoomOut(Transform cameraTransform, float duration)
        {
            Vector3 pos = cameraTransform.localPosition;
            Quaternion rot = cameraTransform.localRotation;

            return MoveCamera(cameraTransform, duration, pos, _oldPos, rot, _oldRotation);
        }

        /// <param name="duration">Duration of motion</param>
        System.Collections.IEnumerator MoveCamera(Transform cameraTransform, float duration, Vector3 startPos, Vector3 endPos, Quaternion startRotation, Quaternion endRotation)
        {
            // Example: duration 0.8 and a 0.2 s frame leave 0.6 remaining, so t = 0.25 and the
            // camera is a quarter of the way. The last frame can push remaining below zero and t
            // past 1, which Lerp and Slerp clamp.
            float remaining = duration;

            while (remaining > 0)
            {
                remaining -= Time.deltaTime;

                float t = 1 - remaining / duration;
                cameraTransform.localPosition = Vector3.Lerp(startPos, endPos, t);
                cameraTransform.localRotation = Quaternion.Slerp(startRotation, endRotation, t);
                
                yield return new WaitForEndOfFrame();
            }

            // Snaps exactly onto the target after the loop, so the end pose does not depend on
            // frame timing.
            cameraTransform.localPosition = endPos;
            cameraTransform.localRotation = endRotation;
        }
    }
}
