/*
 * A kid penguin that stores its seat index, plays its jump trigger, and raises FallInBoxEvent when
 * it lands in the box. It can also raise its sprites in draw order according to its index.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class KidPenguin : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        private int _penguinNum;

        public event Action FallInBoxEvent;

        public void Init(int num)
        {
            _penguinNum = num;
        }

        public void Jump()
        {
            _animator.SetTrigger("jump");
        }

        public void MoveForwardByLayers()
        {
            var r = GetComponentsInChildren<SpriteRenderer>();
            foreach (var rr in r)
            {
                // Each index step adds three sorting orders. For example, penguin 2 lifts every
                // sprite by 6, so later seats draw over earlier ones.
                rr.sortingOrder += _penguinNum * 3;
            }
        }

        public void FallInBox()
        {
            if (FallInBoxEvent != null)
            {
                FallInBoxEvent();
            }
        }

        private void OnDestroy()
        {
            FallInBoxEvent = null;
        }
    }
}
