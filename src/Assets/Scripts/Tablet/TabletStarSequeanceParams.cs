/*
 * Relays calls on its public methods to Action fields that Tablet assigns before starting a star
 * sequence; a null callback is skipped. ShowBallsNow is a percentage that Tablet reads each frame
 * during the sequence to decide how many balls stay visible.
 */
using System;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class TabletStarSequeanceParams : MonoBehaviour
    {
        public Action OnAnimationEnded;
        public Action OnStartRedGlow;
        public Action OnShowStarsCounter;
        public Action OnRewindPoint;

        public float ShowBallsNow = 100;

        public void CurrentAnimationEnded()
        {
            if (OnAnimationEnded != null)
                OnAnimationEnded();
        }

        public void StartRedGlow()
        {
            if (OnStartRedGlow != null)
                OnStartRedGlow();
        }

        public void ShowStarsCounter()
        {
        }

        public void SequenceRewindPoint()
        {
            if (OnRewindPoint != null)
                OnRewindPoint();
        }

        public void PlayStarAttentionSeekerSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/tablet_star_attention_seeker");
        }
    }
}
