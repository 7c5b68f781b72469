/*
 * Shows a result picture and its word in a frame sized to the text, and drives an Animator through
 * triggers for a two-step show and a stop. It also keeps the user audio path from Init so callers
 * can read it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsAnimatedImage : MonoBehaviour
    {
        [SerializeField] private Image _objImage;
        [SerializeField] private Animator _animator;
        [SerializeField] private Text _word;
        [SerializeField] private RectTransform _frame;

        private string _userAudio;

        public void Init(Texture2D image, string word, string userAudio)
        {
            _userAudio = userAudio;
            _word.text = word;
            // Forces a layout pass so preferredWidth and preferredHeight reflect the new text
            // before the frame is sized.
            Canvas.ForceUpdateCanvases();
            // Width is the text width plus 100, capped at 450, so a 200-wide word gives 300 and a
            // 400-wide word gives 450. Height is the text height plus 60.
            _frame.sizeDelta = new Vector2(Mathf.Min(450f, 100f + _word.preferredWidth), 60f + _word.preferredHeight);
            if (image != null)
            {
                Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f));
                _objImage.sprite = sprite;
            }
        }

        public string UserAudio { get { return _userAudio; } }


        public void StartShowingAnimation()
        {
            // Clearing pending triggers first keeps a queued "stop" or "show_2" from firing after
            // "show_1".
            ResetAllTriggers();
            _animator.SetTrigger("show_1");
        }

        public void FinishShowingAnimation()
        {
            _animator.SetTrigger("show_2");
        }

        public void ResetAnimation()
        {
            ResetAllTriggers();
            _animator.SetTrigger("stop");
        }

        private void ResetAllTriggers()
        {
            _animator.ResetTrigger("stop");
            _animator.ResetTrigger("show_1");
            _animator.ResetTrigger("show_2");
        }
    }
}
