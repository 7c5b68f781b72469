/*
 * Counts exits from a looping state and clears _loopBoolKey once the count reaches _loopsCount -
 * 1, then re-arms the bool on a later entry.
 */
using UnityEngine;

public class PlayLoopNTimes : StateMachineBehaviour
{
    [SerializeField]
    private string _loopBoolKey = "LoopIdle";
    [SerializeField]
    private int _loopsCount = 0;
    private int _loopsPlayed = 0;
    private bool _active = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // After the bool is cleared, the next entry resets the count and the entry after that sets
        // the bool again.
        if (!_active)
        {
            if (_loopsPlayed == 0)
            {
                animator.SetBool(_loopBoolKey, true);
                _active = true;
            }
            else
            {
                _loopsPlayed = 0;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_active)
        {
            ++_loopsPlayed;
            // With _loopsCount 3 the bool is cleared on the second exit. With 0 or 1 the target
            // (-1 or 0) is never reached, so the bool is never cleared.
            if (_loopsPlayed == _loopsCount - 1)
            {
                animator.SetBool(_loopBoolKey, false);
                _active = false;
            }
        }
    }
}
