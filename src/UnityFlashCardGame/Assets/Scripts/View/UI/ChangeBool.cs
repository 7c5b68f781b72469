/*
 * Sets the animator bool _boolKey to _newValue, on entering this state when _onEnter is true and
 * otherwise on leaving it. Only one of the two hooks acts for a given setting.
 */
using UnityEngine;

public class ChangeBool : StateMachineBehaviour
{
    [SerializeField]
    private string _boolKey = "Locking";
    [SerializeField]
    private bool _newValue = false;
    [SerializeField]
    private bool _onEnter = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_onEnter)
        {
            animator.SetBool(_boolKey, _newValue);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!_onEnter)
        {
            animator.SetBool(_boolKey, _newValue);
        }
    }
}
