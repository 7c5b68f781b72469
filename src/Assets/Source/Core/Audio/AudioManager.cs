/*
 * Owns this object's audio channels: an eight-channel sound pool, a music channel, a voice
 * channel, and named custom channels created on demand. Init must run before the pool, music and
 * voice properties are used, because they stay null until then. Custom channels live in a
 * name-keyed dictionary. Creating one refuses duplicate names, and removing one destroys the
 * channel before dropping its entry. ToString builds a rich-text summary of every channel.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Dramevio.Core.Audio {
 	public class AudioManager : MonoBehaviour {

		private Dictionary<string, AudioChannel> _customChannels = new Dictionary<string, AudioChannel>();

		public AudioChannelPool SoundChannelPool { get; private set; }
		public AudioChannel VoiceChannel { get; private set; }
		public MusicChannel MusicChannel { get; private set; }

		public void Init(float sfxVolume, bool sfxEnabled, float musicVolume, bool musicEnabled, float fadeinTime = 1f, float fadeoutTime = 1f) {
			// A pool of 8 allows at most eight overlapping sounds. A ninth Play while all are busy
			// is dropped by the pool.
			SoundChannelPool = new AudioChannelPool(8, "pool", gameObject, sfxVolume, sfxEnabled);
			MusicChannel = MusicChannel.Create("music_channel", gameObject, musicVolume, fadeinTime, fadeoutTime, musicEnabled);
			// The voice channel always starts at full volume and enabled, whatever arguments Init
			// receives.
			VoiceChannel = AudioChannel.Create("voice_channel", gameObject, 1f, true);
		}

		public AudioChannel CreateCustomChannel(string channelName, float volume = 1f, bool enabled = true) {
			if (!_customChannels.ContainsKey(channelName)) {
				var channel = AudioChannel.Create(channelName, gameObject, volume, enabled);
				_customChannels[channelName] = channel;
				return channel;
			}
			Debug.LogError("AudioChannel with this name already exists. Can't create AudioChannel");
			// On a duplicate name this returns null and keeps the existing channel.
			return null;
		}

		public AudioChannel GetCustomChannel(string channelName) {
			if (_customChannels.ContainsKey(channelName)) {
				return _customChannels[channelName];
			}
			// An unknown name returns null without logging, unlike RemoveCustomChannel.
			return null;
		}

		public void RemoveCustomChannel(string channelName) {
			if (_customChannels.ContainsKey(channelName)) {
				AudioChannel.Destroy(_customChannels[channelName]);
				_customChannels.Remove(channelName);
			}
			else {
				Debug.LogError("AudioChannel with this name does not exists");
			}
		}

		public override string ToString() {
			var builder = new StringBuilder();
			builder.AppendLine("<b>Selected:</b> AudioManager");
			builder.AppendLine();
			builder.AppendLine("Default channels:");
			// Unity's bool conversion on a component is false when it is null or destroyed, so
			// this skips channels not yet created by Init.
			if (MusicChannel) {
				builder.AppendLine("MusicChannel: " + MusicChannel.ToString());
			}
			if (VoiceChannel) {
				builder.AppendLine("VoiceChannel: " + VoiceChannel.ToString());
			}
			builder.AppendLine();
			// Before Init the pool is null and nothing is appended.
			builder.Append(SoundChannelPool != null ? SoundChannelPool.ToString() : null);
			builder.AppendLine();
			builder.AppendLine("Custom channels:");
			foreach (var channel in _customChannels) {
				builder.AppendLine(channel.Key + ": " + channel.Value.ToString());
			}
			return builder.ToString();
		}
	}
}
