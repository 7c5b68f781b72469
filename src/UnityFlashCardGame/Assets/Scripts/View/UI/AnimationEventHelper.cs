/*
 * Lets an animation event that calls AnimationMethod notify C# subscribers;
 * UnsubscribeAllListeners removes every subscriber at once.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class AnimationEventHelper : MonoBehaviour
    {
        public event Action AnimationEvent;

        public void AnimationMethod()
        {
            if (AnimationEvent != null)
            {
                AnimationEvent();
            }
        }

        public void UnsubscribeAllListeners()
        {
            AnimationEvent = null;
        }
    }
}
