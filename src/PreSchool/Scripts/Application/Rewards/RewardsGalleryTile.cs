/*
 * Shows one reward. ApplyData stores the reward and the click handler, maps a sprite's atlas
 * rectangle onto the renderer's material and hooks the play button, whose submit calls the handler
 * with this tile. The locked, attention and unlock animator parameters are applied in OnEnable, so
 * PlayUnlock only queues the unlock trigger until the object is next enabled. Star animators are
 * driven by separate fill, fail and reset calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class RewardsGalleryTile : MonoBehaviour
    {
        public GameObject AnimationTarget;
        [SerializeField]
        public Animator ContainerAnimation;
        [SerializeField]
        private Tappable _playButton;        
        [SerializeField]
        private Renderer _thumbRenderer;

        [SerializeField]
        private List<Animator> _starAnimators = new List<Animator>();
        
        private Action<RewardsGalleryTile> _onPlay;

        private UnlockableReward _data;
        private const string ATTENTION_BOOL = "attention";
        private const string LOCKED_BOOL_NAME = "locked";
        private const string UNLOCK_KEY = "unlock";

        private bool _needToUnlock;

        public UnlockableReward Data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// A queued unlock fires once and is then cleared; the locked and attention flags are
        /// re-applied from the data on each enable.
        /// </summary>
        void OnEnable()
        {
            if (_needToUnlock)
            {
                _needToUnlock = false;
                ContainerAnimation.SetTrigger(UNLOCK_KEY);
            }

            if(_data != null)
                ContainerAnimation.SetBool(LOCKED_BOOL_NAME, !_data.Unlocked);
            if (_data != null)
                ContainerAnimation.SetBool(ATTENTION_BOOL, _data.IsNew);
        }

        public void ApplyData(UnlockableReward data, Sprite thumbnail, Action<RewardsGalleryTile> onPlay)
        {
            _data = data;
            _onPlay = onPlay;
            if (thumbnail != null)
            {
                // Scale and offset are the sprite's rect as fractions of the atlas; for example, a
                // 256x256 sprite at (512, 0) in a 1024x1024 atlas gives scale 0.25 and offset
                // (0.5, 0).
                _thumbRenderer.material.mainTexture = thumbnail.texture;
                _thumbRenderer.material.mainTextureScale = new Vector2(thumbnail.textureRect.width / thumbnail.texture.width,
                    thumbnail.textureRect.height / thumbnail.texture.height);
                _thumbRenderer.material.mainTextureOffset = new Vector2(thumbnail.textureRect.x / thumbnail.texture.width,
                    thumbnail.textureRect.y / thumbnail.texture.height);
            }

            _playButton.OnSubmitAction += OnSubmitAction;
        }

        public void RemoveNewLabel()
        {
            ContainerAnimation.SetBool(ATTENTION_BOOL, false);
        }

        private void OnSubmitAction(Tappable target, Gesture gesture)
        {
            if (_onPlay != null)
            {
                _onPlay(this);
            }
        }

        /// <summary>
        /// starId indexes _starAnimators directly and must be below its count.
        /// </summary>
        public void PlayAddStarsAnimation(int starId)
        {
            _starAnimators[starId].SetTrigger("fill");
        }

        public void PlayNoStarsAnimation()
        {
            foreach (var starAnimator in _starAnimators)
            {
                starAnimator.SetTrigger("fail");
            }
        }

        /// <summary>
        /// Clears pending triggers before forcing the empty state, so a queued fill or fail cannot
        /// play after the reset.
        /// </summary>
        public void ResetStarsAnimation()
        {
            foreach (var starAnimator in _starAnimators)
            {
                starAnimator.ResetTrigger("fill");
                starAnimator.ResetTrigger("fail");
                starAnimator.Play("empty");
            }
        }

        public void PlayUnlock()
        {
            _needToUnlock = true;
        }       
    }
}
