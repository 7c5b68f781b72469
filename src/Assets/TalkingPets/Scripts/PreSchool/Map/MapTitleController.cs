/*
 * Keeps a map title label at its start X, shifted by the swipe camera's X on each update, and
 * samples the swipe clip on its text. SetStartPos must set that start X before
 * UpdateAnimationPosition uses it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.Map
{
    public class MapTitleController : MonoBehaviour
    {
        [SerializeField]
        private Text _text;

        private float _startPosX;

        public void SetLabel(string caption)
        {
            _text.text = caption;
        }

        public void UpdateAnimationPosition(float scale, AnimationClip swipeAnimClip)
        {
            transform.position = new Vector3(_startPosX - SwipeCamera.Instance.transform.position.x, transform.position.y, transform.position.z);
            // The clip time is (scale + 1) / 2, so scale -1, 0 and 1 give 0, 0.5 and 1 second.
            swipeAnimClip.SampleAnimation(_text.gameObject, (scale + 1) / 2);
        }

        public void SetStartPos(float posX)
        {
            _startPosX = posX;
            transform.position = new Vector3(_startPosX, transform.position.y, transform.position.z);
        }
    }
}
