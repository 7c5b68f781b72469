/*
 * Eases the camera onto an interactive object through its CustomCameraTransform, and later back to
 * the view that was current before. Each wait finishes when the camera reports the move done. The
 * constructor starts the focus move at once, and Revert and InstantRevert reuse the same instance
 * for the way back.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WaitCameraFocusObject : BaseInstruction
    {
        private const float Duration = 0.8f;

        private bool _isDone;

        private readonly CustomCameraTransform _camera;
        private readonly EasyTouchCameraController.CameraTransform _unmagnifiedCameraTransform;

        public WaitCameraFocusObject(InteractiveObject obj)
        {
            Transform transform = obj.GameObject.transform;
            var camera = transform.GetComponent<CustomCameraTransform>();

            if (camera)
            {
                var camController = Object.FindObjectOfType<EasyTouchCameraController>();
                // Captured before Apply so both revert methods return to the pre-focus view.
                _unmagnifiedCameraTransform = camController.CurrentCameraTransform;
                camera.Apply(Duration, Done);
            }
            else
                throw new System.NotImplementedException("Object must have CustomCameraTransform component");
        }

        public WaitCameraFocusObject Revert()
        {
            // Reset comes before the call so a Done callback, even one fired during it, is not
            // cleared afterwards; returning this lets the caller wait on the revert.
            Reset();
            var camController = Object.FindObjectOfType<EasyTouchCameraController>();
            camController.SetCameraTransform(_unmagnifiedCameraTransform, Duration, Done);

            return this;
        }

        public void InstantRevert()
        {
            Reset();
            var camController = Object.FindObjectOfType<EasyTouchCameraController>();
            // Zero duration asks the controller to jump straight back.
            camController.SetCameraTransform(_unmagnifiedCameraTransform, 0, Done);
        }

        void Done()
        {
            _isDone = true;
        }

        public override bool MoveNext()
        {
            return !_isDone;
        }

        public override void Reset()
        {
            _isDone = false;
        }
    }
}
