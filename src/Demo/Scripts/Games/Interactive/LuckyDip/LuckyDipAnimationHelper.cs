/*
 * Passes a SpawnCards call on to the OnSpawnCards callback, which LuckyDipController assigns; it
 * does nothing if the callback is unset.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LuckyDipAnimationHelper : MonoBehaviour
    {
        public Action OnSpawnCards;
        
        public void SpawnCards()
        {
            if(OnSpawnCards != null)
            {
                OnSpawnCards();
            }
        }
    }
}
