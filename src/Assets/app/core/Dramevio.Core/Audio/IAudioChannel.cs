/*
 * Contract for one audio output: mute and volume, playing a clip, optionally looped with a
 * completion callback, and stopping.
 */
using System;
using UnityEngine;

namespace Dramevio.Core.Audio

{
    public interface IAudioChannel
    {
        event Action<AudioClip> OnAudioClipFinishPlaying;

        bool Mute { get; set; }

        float Volume { get; set; }

        void Play(AudioClip clip, bool loop = false, Action callback = null);

        void Stop();
    }
}
