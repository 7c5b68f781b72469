/*
 * Switches the game between full screen and windowed mode and shows which mode is active. On
 * enable, the on/off containers and the button background follow Screen.fullScreen. A toggle first
 * derives a target size from the last entry of Screen.resolutions. It then updates the visuals to
 * the opposite mode and asks Unity to apply that size and mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{    
    public class FullScreenToggleController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _containerOn;
        [SerializeField]
        private GameObject _containerOff;
        [SerializeField]
        private Image _togglePanel;
        [SerializeField]
        private Sprite _offBattonBack;
        [SerializeField]
        private Sprite _onBattonBack;

        private Resolution? _maxResolution;

        private Resolution? MaxResolution
        {
            get
            {
                if (!_maxResolution.HasValue)
                {
                    var solutions = Screen.resolutions;

                    // The last entry of Screen.resolutions is taken as the maximum and cached in
                    // _maxResolution, so later toggles reuse it without querying again.
                    _maxResolution = solutions[solutions.Length - 1];
                }
                return _maxResolution;
            }
        }

        public void OnEnable()
        {
			Debug.Log("FullScreenToggleController OnEnable with Screen.fullScreen = " + Screen.fullScreen);
            SetObjects(Screen.fullScreen);
        }

        public void ToggleFullScreen()
        {
            DoToggle();
        }

        // Used via Unity editor
        public void PlaySound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
        }



        private void DoToggle()
        {
            if (MaxResolution != null)
            {
                // Leaving full screen uses 70% of the maximum size and entering it uses the full
                // size. For a 1920x1080 maximum, the window becomes 1344x756.
                var resolution = new Resolution()
                {
                    width = (int)(Screen.fullScreen ? MaxResolution.Value.width * 0.7f : MaxResolution.Value.width),
                    height = (int)(Screen.fullScreen ? MaxResolution.Value.height * 0.7f : MaxResolution.Value.height),
                };

                // This call and SetResolution both negate Screen.fullScreen as read before the
                // mode change, so both target the opposite of the current mode.
                SetObjects(!Screen.fullScreen);

                Screen.SetResolution(resolution.width, resolution.height, !Screen.fullScreen);
            }
        }

        private void SetObjects(bool isFullScreen)
        {
			Debug.Log("SetObjects with isFullScreen = " + isFullScreen);

            _containerOn.SetActive(isFullScreen);
            _containerOff.SetActive(!isFullScreen);

            _togglePanel.sprite = isFullScreen ? _onBattonBack : _offBattonBack;
        }
    }
}
