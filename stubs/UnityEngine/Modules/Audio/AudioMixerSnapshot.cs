// Stand-in for UnityEngine.Audio.AudioMixerSnapshot (Unity engine): a named snapshot; transitions are inaudible.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		private AudioMixer _mixer;

		public AudioMixer audioMixer { get { return _mixer; } }

		public void TransitionTo(float timeToReach) { }

		internal void SetMixer(AudioMixer mixer) { _mixer = mixer; }
	}
}
