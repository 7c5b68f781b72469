/*
 * Inspector settings for an object's animation: an Animator reference that code may replace
 * through the setter, a win animation time that defaults to 2 seconds, and two flags, with the
 * universal flag defaulting to true.
 */
using UnityEngine;
namespace Dramevio.PreSchool
{
    public class ObjectAnimationOptions : MonoBehaviour
    {
        #region Private fields
        [Header("Animator options")]
        [SerializeField] private Animator _animator;
        [SerializeField] private bool _alwaysPlayAnimation;
        [SerializeField] private float _winAnimationTime = 2f;
        /// <summary>
        /// Unity saves this value under the field name _isUnivarsalAnimation, so renaming the field
        /// loses values already stored in scenes and prefabs.
        /// </summary>
        [SerializeField] private bool _isUnivarsalAnimation = true;
        #endregion
        #region Properties
        public Animator AnimatorComponent { get { return _animator; } set { _animator = value; } }
        public float WinAnimationTime { get { return _winAnimationTime; } }
        public bool IsUniversalAnimation { get { return _isUnivarsalAnimation; } }
        public bool AlwaysPlayAnimation { get { return _alwaysPlayAnimation; } }
        #endregion
    }
}
