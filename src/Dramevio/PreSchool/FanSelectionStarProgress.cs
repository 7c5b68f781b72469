/*
 * Shows the wallet star count in a label and drives an Animator for show, hide, star-flight and
 * empty-wallet states. The count starts from the wallet at Start and follows its BalanceChanged
 * event until destroyed, while CWithdrawStars lowers the local balance ahead of that event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class FanSelectionStarProgress : MonoBehaviour
    {

        #region Trigger and Bool names
        private const string _SHOW_TRIGGER_NAME = "show";
        private const string _HIDE_TRIGGER_NAME = "hide";

        private const string _FLY_TRIGGER_NAME = "fly";
        private const string _NOSTARS_TRIGGER_NAME = "noStars";
        private const string _EMPTY_BOOL_NAME = "empty";
        #endregion

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Text _starsCount;

        private int _balance;
        public int Balance { get { return _balance; } }

        private void Start()
        {
            Wallet.Instance.BalanceChanged += SetBalance;
            _balance = Wallet.Instance.Stars;
            _starsCount.text = _balance.ToString();
            if(_balance == 0)
            {
                _animator.SetBool(_EMPTY_BOOL_NAME, true);
            }
        }

        public IEnumerator CWithdrawStars(int count)
        {
            _animator.SetTrigger(_FLY_TRIGGER_NAME);
            // Clamped at zero: a balance of 0 with a count of 1 stays 0 rather than going to -1.
            _balance = Mathf.Max(0, _balance - count);

            yield return new WaitForSeconds(0.5f);

            // The empty flag is updated halfway through, after the flight trigger, and is cleared
            // again if the balance is above zero.
            _animator.SetBool(_EMPTY_BOOL_NAME, _balance == 0);

            yield return new WaitForSeconds(0.5f);
        }

        public void PlayNoStarsClip()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/incorrect_action");
            _animator.SetTrigger(_NOSTARS_TRIGGER_NAME);
        }

        public void SetActive(bool state)
        {
            _animator.SetTrigger(state ? _SHOW_TRIGGER_NAME : _HIDE_TRIGGER_NAME);
        }

        private void OnDestroy()
        {
            Wallet.Instance.BalanceChanged -= SetBalance;
        }

        private void SetBalance()
        {
            // Overwrites any value already lowered by CWithdrawStars with the wallet's own count.
            _balance = Wallet.Instance.Stars;
            _starsCount.text = Wallet.Instance.Stars.ToString();
        }
    }
}
