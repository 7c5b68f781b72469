/*
 * One selectable difficulty option: it holds the ASR difficulty it stands for, and toggling it
 * swaps its background sprite and caption color between the on and off variants set in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{    
    public class DifficultyLevelToggle : MonoBehaviour
    {
        [SerializeField]
        private Image _background;

        [SerializeField]
        private Text _caption;

        [SerializeField]
        private Sprite _onSprite;

        [SerializeField]
        private Sprite _offSprite;

        [SerializeField]
        private AppSettings.ASRDifficulty _targetASRDiff;

        [SerializeField]
        private Color _onCaptionColor = Color.white;

        [SerializeField]
        private Color _offCaptionColor = Color.white;

        public AppSettings.ASRDifficulty TargetASRDifficulty
        {
            get { return _targetASRDiff; }
            private set { _targetASRDiff = value; }
        }

        public void Toggle(bool value)
        {
            // Both caption colors default to white, so the caption only changes color if the
            // inspector sets them.
            _background.sprite = value ? _onSprite : _offSprite;
            _caption.color = value ? _onCaptionColor : _offCaptionColor;
        }
    }
}
