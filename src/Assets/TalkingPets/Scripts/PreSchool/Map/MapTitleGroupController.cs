/*
 * Keeps one MapTitleController per title passed to Init, cloning or destroying entries to match
 * the count. It forwards per-frame animation updates to them by index until AnimateHide clears the
 * initialized flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.Map
{
    public class MapTitleGroupController : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip _swipeAnimation;
        [SerializeField]
        private List<MapTitleController> _titles;

        private bool _initialized;

        /// <summary>
        /// Needs at least one entry in _titles to clone from. For example, 2 entries and 5 titles
        /// clones entry 0 three times, while 5 entries and 2 titles destroys entries 2 to 4 and
        /// trims the list.
        /// </summary>
        public void Init(List<KeyValuePair<string, float>> titles)
        {
            var needCount = titles.Count;
            if (_titles.Count < needCount)
            {
                var diff = needCount - _titles.Count;
                for (int i = 0; i < diff; i++)
                {
                    var container = Instantiate(_titles[0].gameObject);
                    container.SetActive(true);
                    container.name = "text_container";
                    container.transform.SetParent(transform);
                    container.transform.localScale = Vector3.one;
                    container.transform.localPosition = _titles[0].transform.localPosition;
                    _titles.Add(container.GetComponent<MapTitleController>());
                }
            }
            else if (_titles.Count > needCount)
            {
                for (int i = needCount; i < _titles.Count; i++)
                {
                    Destroy(_titles[i].gameObject);
                }
                _titles.RemoveRange(needCount, _titles.Count - needCount);
            }

            // Each pair's Value becomes the title's start X and its Key the caption.
            for (int i = 0; i < _titles.Count; i++)
            {
                _titles[i].SetStartPos(titles[i].Value);
                _titles[i].SetLabel(titles[i].Key);
            }
            _initialized = true;
        }

        public void AnimateShow()
        {
            // Without an Animator, neither trigger is set, though AnimateHide still clears the
            // initialized flag.
            if (GetComponent<Animator>() != null)
            {
                GetComponent<Animator>().SetTrigger("show");
            }
        }

        public void AnimateHide()
        {
            if (GetComponent<Animator>() != null)
            {
                GetComponent<Animator>().SetTrigger("hide");
            }
            _initialized = false;
        }

        /// <summary>
        /// Calls before Init or after AnimateHide are ignored, and index must be below the count
        /// last given to Init.
        /// </summary>
        public void UpdateAnimationPosition(float scale, int index)
        {
            if (_initialized)
            {
                _titles[index].UpdateAnimationPosition(scale, _swipeAnimation);
            }
        }
    }
}
