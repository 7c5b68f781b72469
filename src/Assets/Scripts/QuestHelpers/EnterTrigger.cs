/*
 * Sets a named Animator trigger when a collider whose object name equals the target name enters
 * this object's trigger volume.
 */
using UnityEngine;

public class EnterTrigger : MonoBehaviour
{
    [SerializeField]
    private string _targetName = "";

    [SerializeField]
    private string _trigger = "";

    [SerializeField]
    private Animator _animator = null;

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == _targetName && _animator)
        {
            _animator.SetTrigger(_trigger);
        }
    }
}
