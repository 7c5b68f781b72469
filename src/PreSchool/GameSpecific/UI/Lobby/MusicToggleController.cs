/*
 * Toggles background music from a button wired up in Awake. It stores the choice in the user
 * settings and mutes or unmutes the music channel to match. The on/off containers and the button
 * background are refreshed from the stored setting on enable and after each tap.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{    
    public class MusicToggleController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _containerOn;

        [SerializeField]
        private GameObject _containerOff;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private Image _togglePanel;

        [SerializeField]
        private Sprite _offButtonBack;
        
        [SerializeField]
        private Sprite _onButtonBack;

        public void Awake()
        {
            _button.onClick.AddListener(ToggleMusic);
        }

        public void OnEnable()
        {
            UpdateToggleState();
        }

        private void ToggleMusic()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            // The flag is flipped first and the channel's mute is derived from the new value, so
            // the mute is always the inverse of the setting.
            AppSettings.Instance.UserSettings.MusicEnabled = !AppSettings.Instance.UserSettings.MusicEnabled;
            App.Instance.AudioManager.MusicChannel.Mute = !AppSettings.Instance.UserSettings.MusicEnabled;
            UpdateToggleState();
        }

        private void UpdateToggleState()
        {
            var isEnabled = AppSettings.Instance.UserSettings.MusicEnabled;
            _containerOn.SetActive(isEnabled);
            _containerOff.SetActive(!isEnabled);

            _togglePanel.sprite = isEnabled ? _onButtonBack : _offButtonBack;
        }
    }
}
