/*
 * Drives one coin's animators: StartFly triggers its flight, and RollDown triggers the root slot
 * animation and then destroys the coin object.
 */
using UnityEngine;

public class CoinController : MonoBehaviour
{
    [SerializeField]
    Animator _rootAnimator = null;
    [SerializeField]
    Animator _coinAnimator = null;

    const string ROLL_DOWN = "slot_move";
    const string START_FLY = "start_coin";

    public void StartFly()
    {
        _coinAnimator.SetTrigger(START_FLY);
    }

    void RollDown()
    {
        _rootAnimator.SetTrigger(ROLL_DOWN);
        Destroy(gameObject);
    }
}
