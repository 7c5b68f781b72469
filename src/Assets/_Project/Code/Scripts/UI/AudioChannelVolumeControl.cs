/*
 * Binds a UI slider to one or more audio channel volumes and saves the chosen level. Start picks
 * channels from the serialized Channel value: music drives one channel, while sounds drives the
 * voice channel and the sound pool together. It then seeds both the channels and the slider from
 * saved user settings. Slider moves change volumes live, and releasing the pointer writes the
 * value to settings.
 */
using Dramevio.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class AudioChannelVolumeControl : MonoBehaviour, IPointerUpHandler
{
    private Slider _slider;

    [SerializeField]
    private Channel _channel;

    public enum Channel
    {
        MUSIC,
        SOUNDS
    }

    /// <summary>
    /// Filled once in Start; the SOUNDS case puts two channels here so one slider moves both.
    /// </summary>
    System.Collections.Generic.List<Dramevio.Core.Audio.IAudioChannel> _audioChannels = new System.Collections.Generic.List<Dramevio.Core.Audio.IAudioChannel>();

    private void Awake()
    {
        _slider = GetComponent<Slider>();
    }

    private void Start()
    {
        float volume = 0;
        switch (_channel)
        {
            case Channel.MUSIC:
                _audioChannels.Add(App.Instance.AudioManager.MusicChannel);
                volume = AppSettings.Instance.UserSettings.MusicVolume;
                break;

            case Channel.SOUNDS:
                _audioChannels.Add(App.Instance.AudioManager.VoiceChannel);
                _audioChannels.Add(App.Instance.AudioManager.SoundChannelPool);
                volume = AppSettings.Instance.UserSettings.SfxVolume;
                break;
        }
        SetChannelsVolume(volume);
        _slider.value = volume;
    }

    /// <summary>
    /// Only changes live channel volumes; saving waits for OnPointerUp, so a drag does not write
    /// settings on every step.
    /// </summary>
    public void OnValueChanged()
    {
        SetChannelsVolume(_slider.value);
    }

    void SetChannelsVolume(float volume)
    {
        foreach (var audioChannel in _audioChannels)
        {
            audioChannel.Volume = volume;
        }
    }

    private void PlayValueChangedSound()
    {
        switch (_channel)
        {
            // MUSIC has no case, so releasing the music slider plays nothing.
            case Channel.SOUNDS:
                App.Instance.SoundPlayer.PlaySound("sfx/settings_volume_check");
                break;
        }
    }

    /// <summary>
    /// Only this handler saves, so slider changes not ending in a pointer release are applied but
    /// not saved.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        switch (_channel)
        {
            case Channel.MUSIC:
                AppSettings.Instance.UserSettings.MusicVolume = _slider.value;
                break;

            case Channel.SOUNDS:
                AppSettings.Instance.UserSettings.SfxVolume = _slider.value;
                break;
        }
        PlayValueChangedSound();
    }
}
