/*
 * Swaps the play icon for the stop icon while playing, so exactly one of the two images is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsPlayButton : MonoBehaviour
    {
        [SerializeField] private Image _normalImage;
        [SerializeField] private Image _stopImage;

        public void SetPlaying(bool value)
        {
            _normalImage.gameObject.SetActive(!value);
            _stopImage.gameObject.SetActive(value);
        }
    }
}
