using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Dramevio.Core.Audio {
	/// <summary>One audio source of the app: plays a clip (or loops it), reports its end, keeps its volume and mute.</summary>
	public class AudioChannel : MonoBehaviour, IAudioChannel {
		public event Action<AudioClip> OnAudioClipFinishPlaying;

		protected float _targetVolume = 1f;
		protected Coroutine _condition;

		public AudioSource Source { get; set; }

		public bool Mute {
			get { return Source.mute; }
			set { Source.mute = value; }
		}

		public float Volume {
			get { return _targetVolume; }
			set {
				_targetVolume = value;
				Source.volume = value;
			}
		}

		public static AudioChannel Create(string name, GameObject parent, float volume = 1f, bool enabled = true) {
			GameObject channelObject = new GameObject(name);
			AudioChannel channel = channelObject.AddComponent<AudioChannel>();
			channel.Source = channelObject.AddComponent<AudioSource>();
			channel.Source.playOnAwake = false;
			channel.Source.mute = !enabled;
			channel.Volume = volume;
			channelObject.transform.parent = parent.transform;
			return channel;
		}

		public virtual void Play(AudioClip clip, bool loop = false, Action callback = null) {
			Stop();
			if (clip == null) {
				Debug.LogError("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
				return;
			}
			Source.clip = clip;
			Source.loop = loop;
			Source.Play();
			if (!loop) {
				_condition = CoroutinesManager.Async(new WaitWhile(() => Source.isPlaying), () => OnAudioClipFinishPlayingHandler(clip, callback));
			}
		}

		public virtual void Stop() {
			if (_condition != null) {
				CoroutinesManager.Instance.StopCoroutine(_condition);
				_condition = null;
			}
			Source.Stop();
		}

		public void SetMixer(AudioMixer mixer, string group) {
			AudioMixerGroup[] groups = mixer.FindMatchingGroups(group);
			Source.outputAudioMixerGroup = groups.Length > 0 ? groups[0] : null;
		}

		protected void OnAudioClipFinishPlayingHandler(AudioClip clip, Action callback) {
			if (callback != null) {
				callback();
			}
			if (OnAudioClipFinishPlaying != null) {
				OnAudioClipFinishPlaying(clip);
			}
		}
	}
}
