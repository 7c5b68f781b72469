/*
 * Keeps a rolling group of interactive objects animating. StartAnimateGroup drops objects that
 * have no animator or are already done, then picks up to _maxGroupSize distinct ones at random and
 * enables their animators. Update restarts the cycle every _groupAnimatingTime seconds by calling
 * StopAll and then StartAnimateGroup on the current list. Objects that became done therefore drop
 * out each cycle, and RemoveObject can shrink the pool between cycles. When no object qualifies,
 * the loop stays off until StartAnimateGroup is called again.
 */
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// Компонент, который анимирует заданную группу объектов в цикле: вызывает этот метод, подожди n секунд, снова вызывает метод
    /// </summary>
    public class AnimationGroupController : MonoBehaviour
    {
        #region Private Fields

        [SerializeField]
        protected int _maxGroupSize = 3;
        [SerializeField]
        protected float _groupAnimatingTime = 3;

        private float _timePassed;
        protected bool _enabled;


        protected System.Collections.Generic.List<InteractiveObject> _objects;

        #endregion

        #region Methods

        #region Public Methods

        public void StartAnimateGroup(System.Collections.Generic.IEnumerable<InteractiveObject> objects)
        {
            // ToList finishes enumerating before the assignment, so Update can pass _objects
            // itself as the source.
            _objects = objects.Where(obj => obj.AnimatorComponent != null && !obj.IsDone).ToList();
            if (_objects.Count == 0)
            {
                _enabled = false;
                return;
            }
            var set = new System.Collections.Generic.HashSet<InteractiveObject>();
            // Example: 5 candidates with _maxGroupSize 3 give 3 picks, while 2 candidates give
            // both.
            int maxAnimatedCount = Mathf.Min(_objects.Count, _maxGroupSize);

            // Random picks repeat until the set holds that many distinct objects.
            while (set.Count < maxAnimatedCount)
            {
                set.Add(_objects[Random.Range(0, _objects.Count)]);
            }

            foreach (InteractiveObject obj in set)
            {
                // Objects marked for universal animation also get their idle trigger set when
                // enabled.
                if (obj.Options != null && obj.Options.IsUniversalAnimation)
                {
                    obj.EnableAnimatorAndSetIdleTrigger();
                }
                else
                {
                    obj.EnableAnimator();
                }
            }

            _enabled = true;
            _timePassed = 0;
        }

        /// <summary>
        /// A removed object is no longer touched by StopAll, so an animator it already had enabled
        /// stays on.
        /// </summary>
        public void RemoveObject(InteractiveObject obj)
        {
            if (_objects != null)
            {
                _objects.Remove(obj);
            }
        }

        public void StopAll()
        {
            if (_objects == null)
                return;
            _enabled = false;
            // If any object uses universal animation, every animator is left running and only the
            // timer loop is paused.
            if (HasUniversalAnimations())
            {
                return;
            }
            foreach (InteractiveObject obj in _objects)
            {
                obj.DisableAnimator();
            }
            _timePassed = 0;
        }


        public void Update()
        {
            if (!_enabled) 
                return;
            _timePassed += Time.deltaTime;
            if (_timePassed >= _groupAnimatingTime)
            {
                StopAll();
                StartAnimateGroup(_objects);
            }
        }

        #endregion

        #region Private Methods

        private bool HasUniversalAnimations()
        {
            return _objects.Any(obj => obj.Options != null && obj.Options.IsUniversalAnimation);
        }

        #endregion

        #endregion
    }
}
