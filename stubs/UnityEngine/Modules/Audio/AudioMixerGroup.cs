// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine): a named group of a mixer.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		private AudioMixer _mixer;

		public AudioMixer audioMixer { get { return _mixer; } }

		internal void SetMixer(AudioMixer mixer) { _mixer = mixer; }
	}
}
