/*
 * Keeps a pool of map title controllers sized to match the list passed to Init. Each entry gives a
 * label and a start x. The pool grows by cloning the first title and shrinks by destroying the
 * extras. Per-frame animation updates are forwarded only between Init and AnimateHide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
    public class NewMapTitleGroupController : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip _swipeAnimation;
        [SerializeField]
        private List<NewMapTitleController> _titles;

        private bool _initialized;

        public void Init(List<KeyValuePair<string, float>> titles)
        {
            int count = titles.Count;
            // Growing clones _titles[0], so the serialized list must hold at least one title; for
            // example, 2 existing and 5 requested means 3 clones placed at the first title's local
            // position.
            if (_titles.Count < count)
            {
                int diff = count - _titles.Count;
                for (int i = 0; i < diff; i++)
                {
                    GameObject newTextContainer = Instantiate<GameObject>(_titles[0].gameObject);
                    newTextContainer.SetActive(true);
                    newTextContainer.name = "text_container";
                    newTextContainer.transform.SetParent(transform);
                    newTextContainer.transform.localScale = Vector3.one;
                    newTextContainer.transform.localPosition = _titles[0].transform.localPosition;
                    _titles.Add(newTextContainer.GetComponent<NewMapTitleController>());
                }
            }
            else if (_titles.Count > count)
            {
                // Extra objects are destroyed first, and then their entries are removed, so no
                // list entry points at a destroyed object.
                for (int i = count; i < _titles.Count; i++)
                    Destroy(_titles[i].gameObject);
                _titles.RemoveRange(count, _titles.Count - count);
            }

            for (int i = 0; i < _titles.Count; i++)
            {
                // Each Key becomes the label and each Value becomes the start x.
                _titles[i].SetStartPos(titles[i].Value);
                _titles[i].SetLabel(titles[i].Key);
            }

            _initialized = true;
        }

        public void AnimateShow()
        {
            if (GetComponent<Animator>() != null)
                GetComponent<Animator>().SetTrigger("show");
        }
        public void AnimateHide()
        {
            if (GetComponent<Animator>() != null)
                GetComponent<Animator>().SetTrigger("hide");
            // UpdateAnimationPosition does nothing from here until Init runs again.
            _initialized = false;
        }

        public void UpdateAnimationPosition(float scale, int index)
        {
            // index must be within the current pool size.
            if (_initialized)
                _titles[index].UpdateAnimationPosition(scale, _swipeAnimation);
        }
    }
}
