using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// A tappable with two looks: animator-driven renderers, and static sprite renderers shown
    /// while the animator is off.
    /// </summary>
    public class LessonAnimatedTapableObject : Tappable
    {

        #region serialized fields

        [SerializeField]
        private ObjectAnimationOptions _objectOptions;

        /// <summary>
        /// Objects to show while sprite representation is on
        /// </summary>
        [SerializeField]
        private Renderer[] _spriteRepresentationObjects;

        /// <summary>
        /// Sound to play when object wins
        /// </summary>
        [SerializeField]
        private AudioClip _winSound;

        #endregion

        #region properties

        public AudioClip WinSound => _winSound;

        /// <summary>
        /// Reads _objectOptions without the null check that PlayFinishIdle and Reset make, so it
        /// must be assigned on any object that can win.
        /// </summary>
        public float WinTime => _objectOptions.WinAnimationTime;

        #endregion

        #region methods

        public void PlayFinishIdle()
        {
            if (_objectOptions != null && _objectOptions.AnimatorComponent != null)
            {
                _objectOptions.AnimatorComponent.SetTrigger("finish_idle");
            }
        }

        /// <summary>
        /// Rebind returns the animator to its default pose before the object is switched back to
        /// its sprite look.
        /// </summary>
        public void Reset()
        {
            if (_objectOptions != null && _objectOptions.AnimatorComponent != null)
            {
                _objectOptions.AnimatorComponent.Rebind();
            }

            ShowSpriteRepresentation(true);
        }

        /// <summary>
        /// True shows the sprite objects and disables the animator and every other renderer; false
        /// does the opposite. Objects with no sprite objects are left untouched, animator included.
        /// </summary>
        public void ShowSpriteRepresentation(bool show)
        {
            //skip objects without sprite representations
            if (_spriteRepresentationObjects.Length == 0)
            {
                return;
            }

            //switch animator
            _objectOptions.AnimatorComponent.enabled = !show;

            //find all renderers of this object
            var renderers = GetComponentsInChildren<Renderer>(true);

            //отключаем рендереры анимации и все дочерние объекты с текстом (их нет в _spriteRepresentationObjects)
            for (int i = 0; i < renderers.Length; i++)
            {
                // Sprite renderers are left to the loop below, which toggles their game objects
                // instead of renderer.enabled.
                if (Array.Exists(_spriteRepresentationObjects, item => renderers[i] == item))
                {
                    continue;
                }

                renderers[i].enabled = !show;
            }

            //enable or disable sprite representation
            for (var i = 0; i < _spriteRepresentationObjects.Length; i++)
            {
                _spriteRepresentationObjects[i].gameObject.SetActive(show);
            }
        }

        #endregion
    }
}
