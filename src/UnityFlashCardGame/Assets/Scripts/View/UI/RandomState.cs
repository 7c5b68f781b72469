/*
 * On each entry, sets the integer parameter _idleTriggerKey to a random value from 0 to _idleCount
 * - 1; integer Random.Range excludes its upper bound.
 */
using UnityEngine;

public class RandomState : StateMachineBehaviour
{
    [SerializeField]
    private string _idleTriggerKey = "idle_numb";
    [SerializeField]
    private int _idleCount = 2;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(_idleTriggerKey, Random.Range(0, _idleCount));
    }
}
