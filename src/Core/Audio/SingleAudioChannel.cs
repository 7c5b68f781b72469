/*
 * An audio channel that plays one clip at a time and refuses a new clip while its source is still
 * playing. CreateSingle builds a game object with an AudioSource under the parent. Play starts the
 * clip and waits through CoroutinesManager until the source stops. It then replays the clip if
 * looping and raises the finish handler.
 */
using UnityEngine;
using System;


namespace Dramevio.Core.Audio {
	public class SingleAudioChannel : AudioChannel {

		public static SingleAudioChannel CreateSingle(string name, GameObject parent, float volume = 1f, bool enabled = true) {
			GameObject channelObject = new GameObject(name);
			SingleAudioChannel channel = channelObject.AddComponent<SingleAudioChannel>();
			channel.Source = channelObject.AddComponent<AudioSource>();
			channel.Source.playOnAwake = false;
			channel.Source.loop = false;
			channel.Source.mute = !enabled;
			channel.Volume = volume;
			// Parent must be non-null here, because its transform is read without a check.
			channelObject.transform.parent = parent.transform;
			return channel;
		}

		public override void Play(AudioClip clip, bool loop = false, Action callback = null) {
			// When the source is busy, the request is dropped and its callback is not called.
			if (IsSourcePlaying()) {
				Debug.LogError("Single audio channel consistency broken! Please use default AudioChannel instead or increase pool size!");
				return;
			}
			if (clip != null) {
				Source.clip = clip;
				Source.Play();
			}
			else {
				Debug.LogError("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
				return;
			}

			// The wait ends as soon as the source stops, whether the clip ended or was stopped
			// from outside.
			_condition = CoroutinesManager.Async(new WaitWhile(IsSourcePlaying), () => {
				OnAudioPlayCompleted(clip, loop, callback);
			});
		}

		bool IsSourcePlaying() {
			return Source.isPlaying;
		}

		private void OnAudioPlayCompleted(AudioClip clip, bool loop, Action callback) {
			if (loop) {
				// The replay starts before the finish handler runs, so a looping clip notifies
				// once per pass.
				Play(clip, true, callback);
			}
			OnAudioClipFinishPlayingHandler(clip, callback);
		}
	}
}
