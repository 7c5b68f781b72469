/*
 * Animated text box: Show fires the "show" trigger and sets the text; Hide fires "hide" and leaves
 * the text as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool {
    public class FlashCardsTextBox : LessonWidget {
        [SerializeField] private Text _text;
        [SerializeField] private Animator _animator;

        public void Show(string text) {
            _animator.SetTrigger("show");
            _text.text = text;
        }

        public void Hide() {
            _animator.SetTrigger("hide");
        }
    }
}
