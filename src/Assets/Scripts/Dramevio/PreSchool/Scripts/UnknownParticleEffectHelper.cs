/*
 * Shows at most one arrow tail on the unknown-state particle, chosen from the pivot helper's
 * DrawTail flag and Angle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class UnknownParticleEffectHelper : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _arrows;

        private ParticlesPivotHelper _helper;

        public void SetHelper(ParticlesPivotHelper helper)
        {
            _helper = helper;
            ApplyHelperOptions();
        }

        private void ApplyHelperOptions()
        {
            if (_helper != null && _helper.DrawTail)
            {
                ApplyTail(_helper.Angle);
            }
            else
            {
                ApplyTail(0);
            }
        }

        /// <summary>
        /// Angle is a 1-based index into _arrows: 1 shows the first arrow, while 0, a negative
        /// value, or a value past the end of the list hides them all.
        /// </summary>
        public void ApplyTail(int angle)
        {
            angle--;
            for (int i = 0; i < _arrows.Count; i++)
            {
                _arrows[i].gameObject.SetActive(i == angle);
            }
        }
    }
}
