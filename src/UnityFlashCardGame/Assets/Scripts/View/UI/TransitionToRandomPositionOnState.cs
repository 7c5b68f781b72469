/*
 * On entering, jumps with no blend on layer 0 to _stateName at a random normalized time between 0
 * and 1, so playback starts partway through.
 */
using UnityEngine;

public class TransitionToRandomPositionOnState : StateMachineBehaviour
{
    [SerializeField]
    private string _stateName;
    private float _startTime;
    private float _delay;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.CrossFade(_stateName, 0, 0, Random.Range(0, 1f));
    }
}
