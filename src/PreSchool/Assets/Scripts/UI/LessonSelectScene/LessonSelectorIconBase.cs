/*
 * Base class for lesson selector icons. It stores an icon state and turns it into an Animator
 * trigger when a state is set, and again each time the object is re-enabled. The first OnEnable
 * after instantiation is skipped, so the initial animation comes only from InitAnimationForState.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public abstract class LessonSelectorIconBase : MonoBehaviour
    {
        [SerializeField]
        protected Animator _animator;

        private bool wasFirstEnable;

        /// <summary>
        /// Last state given to InitAnimationForState; OnEnable plays it again on every enable after
        /// the first.
        /// </summary>
        protected LessonControllersContainer.IconState _state;

        private void OnEnable()
        {
            if (wasFirstEnable)
            {
                InitAnimation();
            }
            else
            {
                wasFirstEnable = true; // OnEnable is called after object instantiated, but it should do nothing first time. That's why wasFirstEnable used
            }
        }

        public virtual void InitAnimationForState(LessonControllersContainer.IconState state)
        {
            _state = state;
            InitAnimation();
        }

        /// <summary>
        /// Runs independently of _state; the wake_up trigger and its sound leave the stored state
        /// unchanged.
        /// </summary>
        public virtual void PlayUnlockAnimation()
        {
            _animator.SetTrigger("wake_up");
            App.Instance.SoundPlayer.PlaySound("sfx/lesson_select_wakingup");
        }

        /// <summary>
        /// Active and NewUnlocked both use the int_active trigger, Inactive uses int_inactive,
        /// Locked sets no trigger, and any other value throws.
        /// </summary>
        private void InitAnimation()
        {
            switch (_state)
            {
                case LessonControllersContainer.IconState.Active:
                    _animator.SetTrigger("int_active");
                    break;
                case LessonControllersContainer.IconState.Inactive:
                    _animator.SetTrigger("int_inactive");
                    break;
                case LessonControllersContainer.IconState.NewUnlocked:
                    _animator.SetTrigger("int_active");
                    break;
                case LessonControllersContainer.IconState.Locked:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state", _state, null);
            }
        }
    }
}
