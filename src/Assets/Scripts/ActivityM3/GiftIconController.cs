/*
 * Holds only a serialized Animator reference and adds no behaviour.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class GiftIconController : MonoBehaviour
    {

        [SerializeField] private Animator _animator;
    }
}
