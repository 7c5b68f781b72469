/*
 * Holds the inspector-set references for one selectable car: its animator, its tap target, and a
 * racer material and a car material. All are read-only properties, so RacingColorChoice can play
 * the car's animations and read its material pair.
 */
using UnityEngine;


namespace Dramevio.PreSchool.RacingLesson
{
    public class CarMterialHolder : MonoBehaviour
    {
        [SerializeField]
        Animator _animator;

        public Animator Animator
        {
            get
            {
                return _animator;
            }
        }

        [SerializeField]
        Tappable _tappable;

        public Tappable Tappable
        {
            get
            {
                return _tappable;
            }
        }

        [SerializeField]
        Material _racerMaterial;

        public Material RacerMaterial
        {
            get
            {
                return _racerMaterial;
            }
        }

        [SerializeField]
        Material _carMaterial;

        public Material CarMaterial
        {
            get
            {
                return _carMaterial;
            }
        }
    }

}
