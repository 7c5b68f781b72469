/*
 * Keeps a flag that EnableStarAnimationState sets and DisableStarAnimationState clears, and offers
 * a coroutine that waits while it is set; the other three handlers have empty bodies.
 */
using System.Collections;
using UnityEngine;
namespace Dramevio.PreSchool
{
    public class WheelOfFortuneAnimatiorHelper : MonoBehaviour
    {
        #region Private fields
        private bool _starAnimatingState;
        #endregion
        #region Animation events
        public void ShowStarCounter()
        {
            
        }

        public void HideStarCounter()
        {
            
        }

        public void EnableStarAnimationState()
        {
            _starAnimatingState = true;
        }

        public void DisableStarAnimationState()
        {
            _starAnimatingState = false;
        }
        
        public void PlayStarToFly()
        {

        }

        /// <summary>
        /// Yields each frame while the flag is set. If the flag is still false when the wait
        /// starts, the coroutine ends at once, so the enable call must come first.
        /// </summary>
        public IEnumerator WaitStarAnimation()
        {
            while (_starAnimatingState)
            {
                yield return null;
            }
        }
        #endregion
    }
}
