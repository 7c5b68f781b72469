/*
 * Plays music with volume fades driven by per-frame predicates chained on an AsyncCondition. Play
 * starts the clip at volume 0 and runs FadeInPredicate until the target volume is reached. It then
 * runs FadeOutByEndPredicate, which lowers the volume once the clip is within the fade-out
 * interval of its end; at 0 the completion runs. The playlist overload repeats this with the next
 * clip each time until the playlist returns null. _fader holds the current fade chain, and each
 * new play or fading stop halts the previous chain first.
 */
using UnityEngine;
using System;

namespace Dramevio.Core.Audio {
	public class MusicChannel : AudioChannel {
		/// <summary>
		/// Fade intervals are in seconds because they are combined with Time.deltaTime. With a
		/// positive target volume, a zero interval makes the step infinite, so that fade finishes
		/// on its first frame.
		/// </summary>
		private float _fadeOutInt;
		private float _fadeInInt;
		private AsyncCondition _fader;
		private PlayList  _currentPlayList;
		/// <summary>
		/// This latches across frames: once the clip enters its last interval the fade keeps going
		/// until the volume reaches 0, then resets.
		/// </summary>
		private bool _isFadeOutStarted;

		public PlayList CurrentPlayList {
			get {
				return _currentPlayList;
			}
		}

		public static MusicChannel Create(string name, GameObject parent, float volume = 1f, float fadeInInterval = 0f, float fadeOutInterval = 0f, bool enabled = true) {
			GameObject channelObject = new GameObject(name);
			var channel = channelObject.AddComponent<MusicChannel>();
			channel.Source = channelObject.AddComponent<AudioSource>();
			channel.Source.playOnAwake = false;
			channel.Source.loop = false;
			channel.Source.mute = !enabled;
			channel._fadeInInt = fadeInInterval;
			channel._fadeOutInt = fadeOutInterval;
			// The volume is kept only as the fade target. Nothing is applied to the source until a
			// Play fades up to it.
			channel._targetVolume = volume;
			if (parent) {
				channelObject.transform.parent = parent.transform;
			}
			return channel;
		}

		public override void Play(AudioClip clip, bool loop = false, Action callback = null) {
			if (clip != null) {
				Source.clip = clip;
				Source.Play();
			}
			else {
				Debug.LogWarning("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
				return;
			}
			HaltIfExists(_fader);
			// Zeroing after Source.Play lets the new clip fade in from silence.
			Source.volume = 0;
			_fader = AsyncCondition.Create(FadeInPredicate);
			// With loop set, the clip restarts before the finish handler runs, so the handler
			// fires once per pass.
			_fader.After(FadeOutByEndPredicate, () => {
				if (loop) {
					Play(clip, loop, callback);
				}
				OnAudioClipFinishPlayingHandler(clip, callback);
            });
		}

		/// <summary>
		/// Start playing first clip with FadeIn
		/// and automatically switch to next with FadeOut at end time of current clip
		/// </summary>
		public void Play(PlayList playList, Action callback = null) {
			_currentPlayList = playList;
			// GetNextClip advances the playlist's state on every read. When it returns null,
			// nothing plays and the callback is not called.
			AudioClip clip = _currentPlayList.GetNextClip;
			if (clip != null) {
                Source.clip = clip;
				Source.Play();
				HaltIfExists(_fader);
				Source.volume = 0;
				_fader = AsyncCondition.Create(FadeInPredicate);
				_fader.After(FadeOutByEndPredicate, () => {
					// The next clip is started before the finish handler for the previous clip
					// runs.
					Play(_currentPlayList, callback);
					OnAudioClipFinishPlayingHandler(clip, callback);
				});
			}
		}

		public void Stop(bool useFadeOut = false, Action callback = null) {
			if (useFadeOut) {
				HaltIfExists(_fader);
				_fader = AsyncCondition.Create(FadeOutPredicate, () => {
					base.Stop();
					if (callback != null) {
						callback();
					}
				});
			}
			else {
				base.Stop();
				if (callback != null) {
					callback();
				}
			}
		}

		private void HaltIfExists(AsyncCondition condition) {
			if (condition != null) {
				condition.Halt();
			}
		}

		private bool FadeOutPredicate() {
			// The step removes the full target volume over the interval. For example, target 1 and
			// interval 2 s at 60 fps gives about 0.0083 per frame, so the fade takes about 120
			// frames.
			Source.volume -= (_targetVolume / _fadeOutInt) * Time.deltaTime;
			if (Source.volume <= 0) {
				Source.volume = 0;
				return true;
			}
			return false;
		}

		private bool FadeOutByEndPredicate() {
			// For example, a 180 s clip with a 1 s fade-out starts fading once playback passes 179
			// s.
			if (Source.time > Source.clip.length - _fadeOutInt) {
				_isFadeOutStarted = true;
			}
			if (_isFadeOutStarted) {
				Source.volume -= (_targetVolume / _fadeOutInt) * Time.deltaTime;
				if (Source.volume <= 0) {
					Source.volume = 0;
					_isFadeOutStarted = false;
					return true;
				}
			}
			return false;
		}

		private bool FadeInPredicate() {
			Source.volume += (_targetVolume / _fadeInInt) * Time.deltaTime;
			if (Source.volume >= _targetVolume) {
				Source.volume = _targetVolume;
				return true;
			}
			return false;
		}
	}
}
