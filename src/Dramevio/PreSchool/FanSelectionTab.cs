/*
 * Represents one selectable tab. A button click plays a sound and raises OnFanTabClick with the
 * tab's configured type. SetActive toggles the animator's isActive flag and the content view.
 * Activating the tab clears its matching "new" flag in UnlockableRewards. Deactivating the tab
 * reads that flag back, so the attention animation shows whether new content is waiting.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    [RequireComponent(typeof(Button), typeof(Animator))]
    public class FanSelectionTab : MonoBehaviour
    {
        [SerializeField]
        private FanSelectionTypes _fanType;
        public FanSelectionTypes FanType { get { return _fanType; } }
        public delegate void FanTabClick(FanSelectionTypes fanType);
        public event FanTabClick OnFanTabClick;

        [SerializeField]
        private Image _icon;
        [SerializeField]
        private GameObject _contentView;
        [SerializeField]
        private GameObject _particleEmitter;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Button _button;

        private bool _isNewEnabled;

        private const string HAS_NEW_BOOL = "attention";

        private void OnEnable()
        {
            _button.onClick.AddListener(FanTabOnClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(FanTabOnClick);
        }
       
        private void FanTabOnClick()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/fun_selection_change_tab");

            // The null check skips raising the event when nothing has subscribed.
            if(OnFanTabClick != null)
            {
                OnFanTabClick(_fanType);
            }
        }

        public void SetActive(bool state)
        {
            // Opening the tab counts as seeing its new content, so the flag is cleared. A hidden
            // tab re-reads the flag instead, so its marker reflects the current value.
            if(state)
            {
                RemoveAttention();
            }
            else
            {
                UpdateAttention();
            }

            _animator.SetBool("isActive", state);
            _contentView.SetActive(state);
        }

        private void UpdateAttention()
        {
            // Each type maps to one UnlockableRewards flag, and Games reads the food flag. For a
            // type with no case, _isNewEnabled keeps its previous value.
            switch (_fanType)
            {
                case FanSelectionTypes.Alphabet:
                    _isNewEnabled = UnlockableRewards.Instance.ShowGeneralNewTCartoonsAlphMark;
                    break;
                case FanSelectionTypes.Fox:
                    _isNewEnabled = UnlockableRewards.Instance.ShowGeneralNewTCartoonsFoxMark;
                    break;
                case FanSelectionTypes.Games:
                    _isNewEnabled = UnlockableRewards.Instance.ShowGeneralNewTFoodMark;
                    break;
            }

            _animator.SetBool(HAS_NEW_BOOL, _isNewEnabled);
        }

        private void RemoveAttention()
        {
            // Clears the shared flag for this tab's type and then the local copy. Later
            // UpdateAttention calls then leave the marker off until the flag becomes true again.
            switch (_fanType)
            {
                case FanSelectionTypes.Alphabet:
                    UnlockableRewards.Instance.ShowGeneralNewTCartoonsAlphMark = false;
                    break;
                case FanSelectionTypes.Fox:
                    UnlockableRewards.Instance.ShowGeneralNewTCartoonsFoxMark = false;
                    break;
                case FanSelectionTypes.Games:
                    UnlockableRewards.Instance.ShowGeneralNewTFoodMark = false;
                    break;
            }
            _isNewEnabled = false;
            _animator.SetBool(HAS_NEW_BOOL, _isNewEnabled);
        }
    }
}
