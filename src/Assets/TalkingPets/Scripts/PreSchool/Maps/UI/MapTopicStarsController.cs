/*
 * Shows a score of up to three stars by toggling each slot's full or empty image. For example,
 * Init(2) fills the first two and empties the third; zero or less empties all, and three or more
 * fills all.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class MapTopicStarsController : MonoBehaviour
    {
        [System.Serializable]
        private struct Star
        {
            public Image starEmpty;
            public Image starFull;
        }

        [SerializeField]
        private Star[] _stars = new Star[3];

        public void Init(int count)
        {
            for (int i = 0; i < 3; i++)
            {
                var filled = i < count;

                _stars[i].starFull.gameObject.SetActive(filled);
                _stars[i].starEmpty.gameObject.SetActive(!filled);
            }
        }
    }
}
