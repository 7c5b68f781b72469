/*
 * Holds one gallery entry: its reward data, its thumbnail and the animator parameters for the
 * locked, new and unlock states, plus a row of star animators. ApplyData fills the tile and hooks
 * its play button to the callback the scroll passes in. PlayUnlock only sets a flag, which
 * OnEnable turns into the unlock trigger, so the effect plays the next time the tile is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class VideoGalleryTile : MonoBehaviour
    {
        public GameObject AnimationTarget;
        [SerializeField] public Animator ContainerAnimation;
        [SerializeField] private Tappable _playButton;
        [SerializeField] private Renderer _thumbRenderer;

        private Action<VideoGalleryTile> _onPlay;

        private VideoReward _data;
        
        private bool _needToUnlock = false;


        private const string ATTENTION_BOOL = "attention";

        private const string LOCKED_BOOL_NAME = "locked";
        private const string UNLOCK_KEY = "unlock"; 

        [SerializeField]
        private List<Animator> _starAnimators = new List<Animator>();
        
        public VideoReward Data { get { return _data; } }

        private void OnEnable()
        {
            if (_needToUnlock)
            {
                _needToUnlock = false;
                ContainerAnimation.SetTrigger(UNLOCK_KEY);
            }

            // Both bools are pushed from the data on every enable; before ApplyData they are left
            // as they are.
            if(_data != null)
            ContainerAnimation.SetBool(LOCKED_BOOL_NAME, !_data.Unlocked);
            if(_data != null)
                ContainerAnimation.SetBool(ATTENTION_BOOL, _data.IsNew);
        }

        public void ApplyData(VideoReward data, Sprite thumbnail, Action<VideoGalleryTile> onPlay)
        {
            _data = data;
            _onPlay = onPlay;

            if (thumbnail != null)
            {
                // Reading material gives this renderer its own material copy. Scale and offset
                // crop the atlas to the sprite: a 256 by 128 rect at (512, 0) in a 1024 square
                // texture gives scale (0.25, 0.125) and offset (0.5, 0).
                _thumbRenderer.material.mainTexture = thumbnail.texture;
                _thumbRenderer.material.mainTextureScale = new Vector2(thumbnail.textureRect.width / thumbnail.texture.width,thumbnail.textureRect.height / thumbnail.texture.height);
                _thumbRenderer.material.mainTextureOffset = new Vector2(thumbnail.textureRect.x / thumbnail.texture.width, thumbnail.textureRect.y / thumbnail.texture.height);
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
                _onPlay(this);
        }

        public void PlayAddStarsAnimation(int starId)
        {
            // starId indexes the serialized star list directly, so it must be below the list's
            // count.
            _starAnimators[starId].SetTrigger("fill");
        }

        public void PlayNoStarsAnimation()
        {
            foreach (var animator in _starAnimators)
            {
                animator.SetTrigger("fail");
            }
        }

        public void ResetStarsAnimation()
        {
            foreach (var animator in _starAnimators)
            {
                animator.ResetTrigger("fill");  
                animator.ResetTrigger("fail");
                // Triggers are cleared before jumping to the empty state, so a pending fill or
                // fail does not fire afterwards.
                animator.Play("empty");                
            }
        }

        public void PlayUnlock()
        {
            _needToUnlock = true;
        }
    }
}
