using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>A camera placement of its own for a lesson or object; Apply moves the lesson camera there.</summary>
    public class CustomCameraTransform : MonoBehaviour
    {
        [SerializeField] private EasyTouchCameraController.CameraTransform _cameraTransform;

        public void Apply(float duration, Action done)
        {
            FindObjectOfType<EasyTouchCameraController>().SetCameraTransform(_cameraTransform, duration, done);
        }
    }
}
