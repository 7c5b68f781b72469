/*
 * Fires a named trigger on the serialized animator, and does nothing when no animator is assigned
 * or the name is null or empty.
 */
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class ActivateTrigger : MonoBehaviour
    {
        [SerializeField]
        Animator _animator;
        public void SetTrigger(string triggerName)
        {
            if (_animator != null)
            {
                if (!string.IsNullOrEmpty(triggerName))
                {
                    _animator.SetTrigger(triggerName);
                }
            }
        }
    }

}
