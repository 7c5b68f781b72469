/*
 * When a collider whose object name equals _targetName enters this trigger, fires _trigger on that
 * object's Animator if it has one. Other colliders are ignored.
 */
using Dramevio.PreSchool.RacingLesson;
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class CollisionWithBarrier : MonoBehaviour
    {
        [SerializeField]
        string _targetName;
        [SerializeField]
        string _trigger;
        void OnTriggerEnter(Collider other)
        {
            if (other.name == _targetName)
            {
                Animator targetAnim = other.GetComponent<Animator>();
                if (targetAnim)
                {
                    targetAnim.SetTrigger(_trigger);
                }
            }
            
        }
    }
}


public class MovablePiece : MonoBehaviour
{
}
