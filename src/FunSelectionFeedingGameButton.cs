/*
 * Wraps the panda button's Tappable and plays its attention, tap and reject animations.
 */
using UnityEngine;


public class FunSelectionFeedingGameButton : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Tappable _pandaGameButton;
    public Tappable Tappable { get { return _pandaGameButton; } }

    private bool _attention;

    private const string ATTENTION_BOOL = "attention";
    private const string TAP_KEY = "tap";
    private const string REJECT_KEY = "reject";

    /// <summary>
    /// EnableAttention only stores the flag and the Animator receives it here, so calling it while
    /// enabled shows nothing until the object is enabled again.
    /// </summary>
    private void OnEnable ()
    {
        _animator.SetBool(ATTENTION_BOOL, _attention);
    }
	
	public void EnableAttention()
    {
        _attention = true;
    }

    public void Tap()
    {
        _animator.SetTrigger(TAP_KEY);
    }

    public void Reject()
    {
        _animator.SetTrigger(REJECT_KEY);
    }
}
