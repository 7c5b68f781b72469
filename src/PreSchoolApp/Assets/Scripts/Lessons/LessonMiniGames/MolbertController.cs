using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The scratch-picture easel: paints the word's picture, covers it with a blot the child scratches away
    /// (each drag over the easel clears a share), then washes it for the next one. Looks come from its Animator.</summary>
    public class MolbertController : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private SpriteRenderer _picture;
        [SerializeField] private GameObject _blot;
        [SerializeField] private Transform _particlePivot;
        [SerializeField] private float _paintTime = 1f;
        [SerializeField] private float _washTime = 1f;
        [SerializeField] private float _fadeTime = 0.5f;
        [SerializeField] private float _scratchPerDrag = 0.25f;

        private float _cleared;
        private bool _dragCounted;

        public bool ScratchingEnabled { get; set; }

        public Vector3 ParticlePivot
        {
            get { return _particlePivot.position; }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _animator.SetTrigger("show");
        }

        public void SetPicture(InteractiveObject obj)
        {
            var source = obj.GameObject.GetComponentInChildren<SpriteRenderer>(true);
            _picture.sprite = source != null ? source.sprite : null;
        }

        public void SetDrawingMask()
        {
            _animator.SetBool("washing", false);
        }

        public void SetWashingMask()
        {
            _animator.SetBool("washing", true);
        }

        public void Paint()
        {
            _animator.SetTrigger("paint");
        }

        public void WashAndPaint()
        {
            _animator.SetTrigger("wash");
        }

        public IEnumerator WaitDrawing()
        {
            yield return new WaitForSeconds(_paintTime);
        }

        public IEnumerator WaitWashing()
        {
            yield return new WaitForSeconds(_washTime);
        }

        public void CreateBlot()
        {
            _cleared = 0f;
        }

        public void ShowBlot()
        {
            _blot.SetActive(true);
        }

        public void HideBlot()
        {
            _blot.SetActive(false);
        }

        public IEnumerator WaitPictureCleared()
        {
            yield return new WaitUntil(() => _cleared >= 1f);
        }

        public IEnumerator BlotFade()
        {
            _animator.SetTrigger("blot_fade");
            yield return new WaitForSeconds(_fadeTime);
            HideBlot();
        }

        public void Shake()
        {
            _animator.SetTrigger("shake");
        }

        public void SetLevelFinishedFlag()
        {
            _animator.SetBool("finished", true);
        }

        private void OnMouseDown()
        {
            _dragCounted = false;
        }

        private void OnMouseDrag()
        {
            if (ScratchingEnabled && !_dragCounted)
            {
                _dragCounted = true;
                _cleared += _scratchPerDrag;
            }
        }
    }
}
