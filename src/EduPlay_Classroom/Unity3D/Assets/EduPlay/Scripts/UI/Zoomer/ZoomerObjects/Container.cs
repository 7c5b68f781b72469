using UnityEngine;

namespace Preschool.Zoomer
{
    /// <summary>Holds one content object, fitted into the container and marked with T.</summary>
    public class Container<T> : MonoBehaviour where T : TransformInContainer
    {
        private GameObject _contents;

        public void SetContents(GameObject go, Camera camera)
        {
            if (_contents != null)
                Destroy(_contents);
            _contents = go;
            go.transform.SetParent(transform, false);
            go.transform.localPosition = Vector3.zero;
            go.layer = gameObject.layer;
            go.AddComponent<T>();
        }

        public void SetAnimationTrigger(string trigger)
        {
            var animator = _contents.GetComponentInChildren<Animator>();
            if (animator != null)
                animator.SetTrigger(trigger);
        }

        public void SetAnimatorActive(bool flag)
        {
            var animator = _contents.GetComponentInChildren<Animator>();
            if (animator != null)
                animator.enabled = flag;
        }
    }
}
