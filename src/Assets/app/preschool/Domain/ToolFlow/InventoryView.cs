using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The inventory panel: slides in and out through its Animator ("show"/"hide" triggers) when it has one.</summary>
    public class InventoryView : MonoBehaviour
    {
        private const float AnimationTime = 0.3f;

        public IEnumerator AnimatedShowCoroutine()
        {
            AnimatedShow();
            yield return new WaitForSeconds(AnimationTime);
        }

        public void AnimatedShow()
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            SetTrigger("show");
        }

        public void AnimatedHide()
        {
            SetTrigger("hide");
            if (isActiveAndEnabled)
                StartCoroutine(DeactivateLater());
        }

        public void InstantHide()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator DeactivateLater()
        {
            yield return new WaitForSeconds(AnimationTime);
            gameObject.SetActive(false);
        }

        private void SetTrigger(string trigger)
        {
            var animator = GetComponent<Animator>();
            if (animator != null)
                animator.SetTrigger(trigger);
        }
    }
}
