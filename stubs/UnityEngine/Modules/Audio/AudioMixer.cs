// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): exposed parameters are stored; groups and snapshots by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
		private readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();
		private readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool SetFloat(string name, float value)
		{
			if (name == null)
				return false;
			_parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			if (name != null && _parameters.TryGetValue(name, out value))
				return true;
			value = 0f;
			return false;
		}

		public bool ClearFloat(string name)
		{
			return name != null && _parameters.Remove(name);
		}

		// The stand-in mixer answers every sub-path with one group of that name (Unity's mixers always hold "Master").
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath;
			AudioMixerGroup group;
			if (!_groups.TryGetValue(key, out group))
			{
				group = new AudioMixerGroup();
				group.name = key.Substring(key.LastIndexOf('/') + 1);
				group.SetMixer(this);
				_groups[key] = group;
			}
			return new[] { group };
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			if (name == null)
				return null;
			AudioMixerSnapshot snapshot;
			if (!_snapshots.TryGetValue(name, out snapshot))
			{
				snapshot = new AudioMixerSnapshot();
				snapshot.name = name;
				snapshot.SetMixer(this);
				_snapshots[name] = snapshot;
			}
			return snapshot;
		}

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
	}
}
