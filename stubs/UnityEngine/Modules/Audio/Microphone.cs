// Stand-in for UnityEngine.Microphone (Unity engine): one device whose "sound" is the WAV file the host names in
// UnityEngine.StandIn.Devices.MicrophoneWav (silence if none); the recording clip fills over real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Microphone
	{
		public const string DeviceName = "Stand-in microphone";

		private static Recording _recording;

		public static string[] devices { get { return new[] { DeviceName }; } }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (!IsDevice(deviceName))
			{
				Debug.LogError("Microphone.Start: no such device " + deviceName);
				return null;
			}
			if (lengthSec <= 0 || frequency <= 0)
			{
				Debug.LogError("Microphone.Start: length and frequency must be positive");
				return null;
			}
			End(deviceName);
			var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			_recording = new Recording(clip, loop, frequency);
			clip.BeforeRead = _recording.Update;
			return clip;
		}

		public static void End(string deviceName)
		{
			if (_recording != null && IsDevice(deviceName))
			{
				_recording.Update();
				_recording.Stop();
				_recording = null;
			}
		}

		public static bool IsRecording(string deviceName)
		{
			if (_recording == null || !IsDevice(deviceName))
				return false;
			_recording.Update();
			return _recording.IsActive;
		}

		public static int GetPosition(string deviceName)
		{
			if (_recording == null || !IsDevice(deviceName))
				return 0;
			_recording.Update();
			return _recording.Position;
		}

		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			// 0 and 0: any frequency is supported.
			minFreq = 0;
			maxFreq = 0;
		}

		private static bool IsDevice(string deviceName)
		{
			return string.IsNullOrEmpty(deviceName) || deviceName == DeviceName;
		}

		private sealed class Recording
		{
			private readonly AudioClip _clip;
			private readonly bool _loop;
			private readonly int _frequency;
			private readonly Stopwatch _clock = Stopwatch.StartNew();
			private long _written;            // samples written since the start
			private int _wavVersion = -1;
			private float[] _wav;             // the current WAV, mono at the clip's frequency
			private long _wavStart;           // where in the recording the WAV began
			private bool _stopped;

			public Recording(AudioClip clip, bool loop, int frequency)
			{
				_clip = clip;
				_loop = loop;
				_frequency = frequency;
			}

			public bool IsActive { get { return !_stopped; } }

			public int Position
			{
				get
				{
					int length = _clip.samples;
					if (length == 0)
						return 0;
					if (_loop)
						return (int)(_written % length);
					return (int)Math.Min(_written, length);
				}
			}

			public void Stop()
			{
				_stopped = true;
				_clip.BeforeRead = null;
			}

			public void Update()
			{
				if (_stopped)
					return;
				if (_wavVersion != Devices.MicrophoneWavVersion)
				{
					_wavVersion = Devices.MicrophoneWavVersion;
					_wav = WavReader.ReadMono(Devices.MicrophoneWav, _frequency);
					_wavStart = _written;
				}
				long target = (long)(_clock.Elapsed.TotalSeconds * _frequency);
				int length = _clip.samples;
				if (!_loop && target >= length)
					target = length;
				float[] data = _clip.RawData;
				for (long i = _written; i < target; i++)
				{
					long w = i - _wavStart;
					float sample = _wav != null && w >= 0 && w < _wav.Length ? _wav[w] : 0f;
					data[i % length] = sample;
				}
				_written = Math.Max(_written, target);
				if (!_loop && _written >= length)
					Stop();
			}
		}
	}
}
