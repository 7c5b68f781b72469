using System;
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The lesson camera: moves it to a given placement over time; remembers its starting placement as the default.</summary>
    [RequireComponent(typeof(Camera))]
    public class EasyTouchCameraController : MonoBehaviour
    {
        [Serializable]
        public class CameraTransform
        {
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
            public float orthographicSize = 5f;
        }

        private Camera _camera;
        private CameraTransform _default;
        private Coroutine _move;

        public CameraTransform CurrentCameraTransform
        {
            get { return new CameraTransform { position = transform.position, rotation = transform.rotation, orthographicSize = _camera.orthographicSize }; }
        }

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _default = CurrentCameraTransform;
        }

        public void SetDefaultCameraTransform(float duration, Action done)
        {
            SetCameraTransform(_default, duration, done);
        }

        public void SetCameraTransform(CameraTransform target, float duration, Action done)
        {
            if (_move != null)
                StopCoroutine(_move);
            _move = StartCoroutine(Move(CurrentCameraTransform, target, duration, done));
        }

        private IEnumerator Move(CameraTransform from, CameraTransform to, float duration, Action done)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                Place(from, to, t / duration);
                yield return null;
            }
            Place(from, to, 1f);
            _move = null;
            if (done != null)
                done();
        }

        private void Place(CameraTransform from, CameraTransform to, float t)
        {
            transform.position = Vector3.Lerp(from.position, to.position, t);
            transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, t);
            _camera.orthographicSize = Mathf.Lerp(from.orthographicSize, to.orthographicSize, t);
        }
    }
}
