/*
 * Drives a reward icon. Init sets its animation state and its thumbnail from the reward. A tap on
 * the sibling Tappable plays feedback and raises OnRewardSelected with this icon as the argument,
 * so listeners can read Reward from the sender.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class FunIconController : LessonSelectorIconBase {

        public event Action<FunIconController> OnRewardSelected;
        [SerializeField] private SpriteRenderer _thumbnailPlaceholder;
        [SerializeField] private Transform _starFlyTarget;

        private Tappable _tapable;
        private UnlockableReward _reward;

        public UnlockableReward Reward
        {
            get
            {
                return _reward;
            }
        }

        public Transform StarFlyTarget
        {
            get
            {
                return _starFlyTarget;
            }
        }

        void Awake ()
        {
            // Needs a Tappable on the same GameObject; this subscription is what routes taps to
            // OnSelected.
            _tapable = GetComponent<Tappable>();
            _tapable.OnSubmitAction += OnSelected;
        }

        public void Init(LessonControllersContainer.IconState state, UnlockableReward reward)
        {
            InitAnimationForState(state);
            _reward = reward;
            if (_thumbnailPlaceholder != null && _reward.ThumbnailSpriteAtlas != null)
            {
                // Loads every sprite at the atlas resource path and keeps the first one whose name
                // matches; with no match, the placeholder keeps its current sprite.
                var sprites = Resources.LoadAll<Sprite>(_reward.ThumbnailSpriteAtlas);
                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i].name == _reward.ThumbnailSpriteName)
                    {
                        _thumbnailPlaceholder.sprite = sprites[i];
                        break;
                    }
                }
            }
        }

        private void OnSelected(Tappable tapable, Gesture gesture)
        {
            _animator.SetTrigger("tap");
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            if (OnRewardSelected != null)
            {
                OnRewardSelected(this);
            }
        }
    }
}
