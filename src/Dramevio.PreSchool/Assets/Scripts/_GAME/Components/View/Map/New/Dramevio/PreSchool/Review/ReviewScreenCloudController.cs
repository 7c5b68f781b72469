/*
 * Shows a cloud again once the review timeline has moved past its right edge, or sets its state at
 * once when forced.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool.Review
{
    public class ReviewScreenCloudController : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        [SerializeField] private Renderer _renderer;

        private bool _visible = true;

        public void UpdateVisibility(float timelinePos, bool forced)
        {
            if (forced)
            {
                // When forced, a cloud still ahead of the timeline is only marked hidden; one
                // already passed starts idling at a random frame.
                if (timelinePos < _renderer.bounds.max.x)
                {
                    _visible = false;
                }
                else
                {
                    _visible = true;
                    _animator.CrossFade("cloud_idle", 0, 0, Random.Range(0f, 1f));
                }
            }
            else if (_visible == false)
            {
                if (timelinePos > _renderer.bounds.max.x)
                {
                    _visible = true;
                    _animator.SetTrigger("cloud_show");
                    // After the show trigger, idle is blended in over 1 s after a 0.5 s wait.
                    StartCoroutine(CrossFade());
                }
            }
        }

        private IEnumerator CrossFade()
        {
            yield return new WaitForSeconds(0.5f);
            _animator.CrossFade("cloud_idle", 1.0f, 0, Random.Range(0f, 1f));
        }
    }
}
