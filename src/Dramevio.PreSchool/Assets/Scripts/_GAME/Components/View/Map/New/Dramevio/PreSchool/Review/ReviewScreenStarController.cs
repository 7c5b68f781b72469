/*
 * Hides a star once the review timeline passes its left edge; this happens only once per star.
 */
using UnityEngine;

namespace Dramevio.PreSchool.Review
{
    public class ReviewScreenStarController : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        private new Renderer _renderer;

        private bool _visible = true;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();

            // A random start frame keeps stars from animating in sync.
            _animator.CrossFade("star_idle", 0, 0, Random.Range(0f, 1f));
        }

        public void UpdateVisibility(float timelinePos, bool forced)
        {
            if (gameObject.activeSelf && _visible)
            {
                if (timelinePos > _renderer.bounds.min.x)
                {
                    if (forced)
                        gameObject.SetActive(false);
                    else
                        _animator.SetTrigger("star_hide");
                        
                    _visible = false;
                }
            }
        }
    }
}
