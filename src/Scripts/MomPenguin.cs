/*
 * Animator and audio front for the mom penguin. Reactions are triggers, except win, which is a
 * bool that stays set. Speech plays on a named custom audio channel, and the looping environment
 * sound started by PlaySfx is stopped on destroy.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class MomPenguin : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Transform _speechBaloonPivot;

        private AudioClip _sound;

        public const string MOM_PENGUIN_AUDIO_CHANNEL = "mom_penguin";
        private const string SHOW_SFX = "sfx/penguins_env";

        public Transform SpeechBaloonPivot
        {
            get { return _speechBaloonPivot; }
        }

        public void SayPhrase(AudioClip clip)
        {
            // Speech goes through this named channel rather than the shared sound player.
            App.Instance.AudioManager.GetCustomChannel(MOM_PENGUIN_AUDIO_CHANNEL).Play(clip);
        }

        public void PlayHappyYellow()
        {
            _animator.SetTrigger("happy_yellow");
        }

        public void PlayHappyGreen()
        {
            _animator.SetTrigger("happy_green");
        }

        public void PlayLook()
        {
            _animator.SetTrigger("look");
        }

        public void PlaySfx()
        {
            // The returned handle is kept so OnDestroy can stop this sound.
            _sound = App.Instance.SoundPlayer.PlaySound(SHOW_SFX);
        }

        public void SetWin()
        {
            // Unlike the one-shot triggers, win stays true once set.
            _animator.SetBool("win", true);
        }

        public void SetIdle()
        {
            _animator.SetTrigger("idle");
        }

        void OnDestroy()
        {
            App.Instance.SoundPlayer.StopSound(_sound);
        }

        internal void SetSad()
        {
            _animator.SetTrigger("sad");
        }
    }
}
