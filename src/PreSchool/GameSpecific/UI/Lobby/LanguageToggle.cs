/*
 * One selectable language option: it holds the language it stands for, and toggling it shows or
 * hides its check image and swaps the sprite of the Image on its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{    
    public class LanguageToggle : MonoBehaviour
    {
        [SerializeField]
        private LanguageCode _targetLanguage;

        [SerializeField]
        private Image _checkGameObject;

        [SerializeField]
        private Sprite _activeStateSprite;

        [SerializeField]
        private Sprite _inactiveStateSprite;
        
        public LanguageCode TargetLanguage
        {
            get { return _targetLanguage; }
            private set { _targetLanguage = value; }
        }

        public void Toggle(bool value)
        {
            _checkGameObject.gameObject.SetActive(value);
            // The Image is looked up on every call, so this GameObject must carry an Image
            // component.
            gameObject.GetComponent<Image>().sprite = value ? _activeStateSprite : _inactiveStateSprite;
        }

        // Used via Unity editor
        public void PlaySound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
        }
    }
}
