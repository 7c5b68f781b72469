/*
 * Passes calls made on this object on to two delegates, which WhackAMoleController assigns in its
 * Start; three of the handlers have empty bodies and do nothing.
 */
using System;
using UnityEngine;
namespace Dramevio.PreSchool
{
    public class WhackAMoleAnimationHelper : MonoBehaviour
    {
        #region Public delegates
        /// <summary>
        /// EnableStar invokes it with true and DisableStar with false. The null checks let these
        /// calls run before any handler is assigned.
        /// </summary>
        public Action<bool> OnStarEnabled;
        public Action OnPlayStarSound;
        #endregion
        
        #region Animation events
        public void ShowStarCounter() { }
        public void HideStarCounter() { }
        public void PlayStarAnimation() { }
        public void EnableStar()
        {
            if (OnStarEnabled != null) OnStarEnabled(true);
        }
        public void DisableStar()
        {         
            if (OnStarEnabled != null) OnStarEnabled(false);
        }
        public void PlayStarSound()
        {
            if (OnPlayStarSound != null) OnPlayStarSound();
        }
        #endregion
    }
}
