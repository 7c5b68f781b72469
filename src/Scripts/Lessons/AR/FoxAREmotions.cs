/*
 * Bundles an Animator with its emotions UI so a lesson reaches both.
 */
using UnityEngine;

namespace Dramevio.PreSchool.AR
{
    public class FoxAREmotions : MonoBehaviour
    {
        public Animator animator;
        public LessonAREmotionsUI emotionsUI;
    }
}
