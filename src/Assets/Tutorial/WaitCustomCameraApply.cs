/*
 * Applies a GameObject's CustomCameraTransform over one second and waits for it, and can later
 * return to the controller's default camera. When the object has no such component, or it is
 * disabled, every wait here finishes at once.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WaitCustomCameraApply : BaseInstruction
    {
        private bool _isDone;

        private readonly CustomCameraTransform _camera;
        private readonly bool _revertable;

        public WaitCustomCameraApply(GameObject go, bool revert)
        {
            _camera = go.GetComponent<CustomCameraTransform>();
            // A disabled component is treated as absent.
            if (_camera != null && !_camera.enabled)
            {
                _camera = null;
            }
            _revertable = revert;

            if (_camera != null)
            {
                // Done is passed as the callback, so the wait ends only when the camera reports
                // completion.
                _camera.Apply(1, Done);
            }
            else
            {
                _isDone = true;
            }
        }

        public WaitCustomCameraApply Revert(EasyTouchCameraController easyToch)
        {
            Reset();

            if (_camera == null || !_revertable)
            {
                _isDone = true; // no current camera or reverting disabled
            } else
                easyToch.SetDefaultCameraTransform(1f, Done);

            return this;
        }

        public void InstantRevert(EasyTouchCameraController easyToch)
        {
            Reset();
            // Unlike Revert, this ignores the revert flag and only needs a camera to have been
            // applied.
            if (_camera == null)
                _isDone = true;
            else
                easyToch.SetDefaultCameraTransform(0, Done);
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
