/*
 * Plays a sound and waits until the player's completion callback fires. A named resource is either
 * loaded as a downloaded clip, then played as a plain sound or spoken by the fox with or without a
 * random animation, or played directly by resource name. A clip can also be passed in directly. An
 * empty name or null clip completes the wait at once. The protected constructor and AudioFinished
 * let subclasses start their own playback.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WaitForAudio : BaseInstruction
    {
        protected bool _finished;

        protected WaitForAudio()
        {
        }

        public WaitForAudio(string audioResourceName, SoundPlayer.AudioType type, bool playFoxAnimation = false)
        {
            if (string.IsNullOrEmpty(audioResourceName))
            {
                _finished = true;
                return;
            }

            switch (type)
            {
                case SoundPlayer.AudioType.DOWNLOADED_OBJECT_SOUND:
                case SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE:
                    // Both downloaded types load the clip from the resource manager under the
                    // given name; the type then picks the sound player or the fox.
                    var clip = Dramevio.Common.Resources.ResourceManager.Instance.GetResourceValue<AudioClip>(audioResourceName);

                    if (type == SoundPlayer.AudioType.DOWNLOADED_OBJECT_SOUND)
                    {
                        App.Instance.SoundPlayer.PlaySound(clip, false, AudioFinished);
                    }
                    else if (!playFoxAnimation)
                    {
                        FoxController.Instance.SayClip(clip, AudioFinished);
                    }
                    else
                    {
                        FoxController.Instance.SayClipWithRandomAnimation(clip, AudioFinished);
                    }
                    break;
                case SoundPlayer.AudioType.RESOURCES_SOUND:
                    // Passes the name itself, leaving the lookup to the sound player.
                    App.Instance.SoundPlayer.PlaySound(audioResourceName, false, AudioFinished);
                    break;
            }
        }

        public WaitForAudio(AudioClip clip)
        {
            if (clip == null)
            {
                _finished = true;
                return;
            }
            App.Instance.SoundPlayer.PlaySound(clip, false, AudioFinished);
        }

        protected void AudioFinished()
        {
            _finished = true;
        }

        public override bool MoveNext()
        {
            return !_finished;
        }

        public override void Reset()
        {
            _finished = false;
        }
    }
}
