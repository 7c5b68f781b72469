/*
 * Exposes the transform the fallback character is parented under.
 */
using UnityEngine;

namespace Dramevio.PreSchool.AR
{
    public class LessonAREmotionsBackground : MonoBehaviour
    {
        public Transform foxParent;
    }
}
