/*
 * Spreads sound playback across a fixed set of SingleAudioChannel objects so several clips can
 * overlap. The constructor creates size channels under the parent, named name-index, and relays
 * each channel's finish event through the pool's own OnAudioClipFinishPlaying. Play takes the
 * first channel whose source is idle. Mute and Volume are written to every channel but read back
 * from the first one only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Dramevio.Core.Audio {
	public class AudioChannelPool : IAudioChannel {
		private readonly List<SingleAudioChannel> _channels;
		public AudioChannelPool(byte size, string name, GameObject parent, float volume = 1f, bool sfxEnabled = true) {
			_channels = new List<SingleAudioChannel>(size);
			for (var i = 0; i < size; i++) {
				var channel = SingleAudioChannel.CreateSingle(name + '-' + i, parent, volume, sfxEnabled);
				// The relay checks for subscribers when the clip finishes, so handlers added after
				// construction are still called.
				channel.OnAudioClipFinishPlaying += clip => {
					if (OnAudioClipFinishPlaying != null) {
						OnAudioClipFinishPlaying(clip);
					}
				};
				_channels.Add(channel);
			}
		}

		public event Action<AudioClip> OnAudioClipFinishPlaying;

		public bool Mute {
			get {
				SingleAudioChannel singleAudioChannel = _channels.FirstOrDefault();
				// A pool built with size 0 reads as unmuted.
				return singleAudioChannel != null && singleAudioChannel.Mute;
			}
			set => _channels.ForEach(channel => channel.Mute = value);
		}

		public float Volume {
			get {
				SingleAudioChannel singleAudioChannel = _channels.FirstOrDefault();
				// A pool built with size 0 reads as volume 0.
				return singleAudioChannel != null ? singleAudioChannel.Volume : 0f;
			}
			set => _channels.ForEach(channel => channel.Volume = value);
		}

		public void Play(AudioClip clip, bool loop = false, Action callback = null) {
			// Channels are scanned in creation order, so lower-indexed channels are reused first.
			var channel = _channels.FirstOrDefault(ch => !ch.Source.isPlaying);
			if (channel != null) {
				channel.Play(clip, loop, callback);
			} else {
				// When all channels are busy, the clip is not played, but the callback still runs
				// immediately so the caller's continuation is not lost.
				Debug.LogError("Unable to resolve free Single Audio Source! Consider increase pool size!");
				if (callback != null) {
					callback();
				}
			}
		}

		public void Stop() {
			foreach (SingleAudioChannel channel in _channels) {
				channel.Stop();
			}
		}

		public void Stop(AudioClip clip) {
			// Only the first channel holding this clip is stopped. Other channels playing the same
			// clip keep playing.
			var channel = _channels.FirstOrDefault(ch => ch.Source.clip == clip);
			if (channel != null) {
				channel.Stop();
			}
		}

		public override string ToString() {
			var builder = new StringBuilder();
			builder.AppendLine("<b>AudioChannelPool:</b>");
			builder.AppendLine();
			builder.AppendLine("Pool channels:");
			foreach (SingleAudioChannel channel in _channels) {
				builder.AppendLine(channel.name + ": " + channel.ToString());
			}
			return builder.ToString();
		}
	}
}
