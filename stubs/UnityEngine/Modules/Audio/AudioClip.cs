// Stand-in for UnityEngine.AudioClip (Unity engine): sample data held in memory; length = samples / frequency.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float[] _data = new float[0];
		private int _samples;
		private int _channels = 1;
		private int _frequency = 44100;

		// Called before the data is read or its write position matters (the microphone fills a clip as time passes).
		internal Action BeforeRead;

		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);

		public AudioClip() { }

		public int samples { get { return _samples; } }
		public int channels { get { return _channels; } }
		public int frequency { get { return _frequency; } }
		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
				throw new ArgumentException("AudioClip.Create: lengthSamples, channels and frequency must be positive");
			var clip = new AudioClip();
			clip.name = name;
			clip._samples = lengthSamples;
			clip._channels = channels;
			clip._frequency = frequency;
			clip._data = new float[(long)lengthSamples * channels];
			return clip;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
		{
			return Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
		{
			var clip = Create(name, lengthSamples, channels, frequency, stream);
			if (pcmsetpositioncallback != null)
				pcmsetpositioncallback(0);
			if (pcmreadercallback != null && clip._data.Length > 0)
				pcmreadercallback(clip._data);
			return clip;
		}

		// Copies from offsetSamples (per channel), wrapping round the clip's end as Unity does.
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null)
				return false;
			if (BeforeRead != null)
				BeforeRead();
			if (_data.Length == 0)
			{
				Array.Clear(data, 0, data.Length);
				return _samples > 0;
			}
			int start = (int)((long)offsetSamples * _channels % _data.Length);
			if (start < 0)
				start += _data.Length;
			for (int i = 0; i < data.Length; i++)
				data[i] = _data[(start + i) % _data.Length];
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			if (data == null || _data.Length == 0)
				return false;
			int start = (int)((long)offsetSamples * _channels % _data.Length);
			if (start < 0)
				start += _data.Length;
			for (int i = 0; i < data.Length; i++)
				_data[(start + i) % _data.Length] = data[i];
			return true;
		}

		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }

		// Direct access for the stand-in's own writers (Microphone).
		internal float[] RawData { get { return _data; } }
	}
}
