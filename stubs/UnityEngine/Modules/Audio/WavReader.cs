// Part of the stand-in for UnityEngine.Microphone and WWW.GetAudioClip (Unity engine): reads WAV files (PCM
// 8/16/24/32-bit or float), for the microphone mixed down to mono and resampled to a given frequency.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.StandIn
{
	internal static class WavReader
	{
		public static float[] ReadMono(string path, int frequency)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			try
			{
				if (!File.Exists(path))
				{
					Debug.LogWarning("Microphone: no WAV file at " + path + ", recording silence");
					return null;
				}
				int rate, channels;
				float[] interleaved = Decode(File.ReadAllBytes(path), out rate, out channels);
				return Resample(ToMono(interleaved, channels), rate, frequency);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Microphone: cannot read " + path + ": " + e.Message);
				return null;
			}
		}

		// Interleaved samples of every channel.
		public static float[] Decode(byte[] bytes, out int rate, out int channels)
		{
			if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
				throw new InvalidDataException("not a RIFF/WAVE file");
			int format = 0, bits = 0;
			rate = 0;
			channels = 0;
			int pos = 12;
			while (pos + 8 <= bytes.Length)
			{
				string id = Encoding.ASCII.GetString(bytes, pos, 4);
				int size = BitConverter.ToInt32(bytes, pos + 4);
				int body = pos + 8;
				if (size < 0 || body + size > bytes.Length)
					size = bytes.Length - body;
				if (id == "fmt ")
				{
					format = BitConverter.ToUInt16(bytes, body);
					channels = BitConverter.ToUInt16(bytes, body + 2);
					rate = BitConverter.ToInt32(bytes, body + 4);
					bits = BitConverter.ToUInt16(bytes, body + 14);
					if (format == 0xFFFE && size >= 26)
						format = BitConverter.ToUInt16(bytes, body + 24); // WAVE_FORMAT_EXTENSIBLE: sub-format's first word
				}
				else if (id == "data")
				{
					if (channels <= 0 || rate <= 0 || bits <= 0)
						throw new InvalidDataException("data before fmt");
					return Samples(bytes, body, size, format, channels, bits);
				}
				pos = body + size + (size & 1);
			}
			throw new InvalidDataException("no data chunk");
		}

		private static float[] Samples(byte[] bytes, int offset, int size, int format, int channels, int bits)
		{
			int bytesPerSample = bits / 8;
			int count = size / (bytesPerSample * channels) * channels;
			var samples = new float[count];
			for (int i = 0; i < count; i++)
				samples[i] = Sample(bytes, offset + i * bytesPerSample, format, bits);
			return samples;
		}

		private static float[] ToMono(float[] interleaved, int channels)
		{
			if (channels == 1)
				return interleaved;
			var mono = new float[interleaved.Length / channels];
			for (int f = 0; f < mono.Length; f++)
			{
				float sum = 0f;
				for (int c = 0; c < channels; c++)
					sum += interleaved[f * channels + c];
				mono[f] = sum / channels;
			}
			return mono;
		}

		private static float Sample(byte[] b, int p, int format, int bits)
		{
			if (format == 3)
				return bits == 64 ? (float)BitConverter.ToDouble(b, p) : BitConverter.ToSingle(b, p);
			if (format != 1)
				throw new InvalidDataException("unsupported WAV format " + format);
			switch (bits)
			{
				case 8: return (b[p] - 128) / 128f;
				case 16: return BitConverter.ToInt16(b, p) / 32768f;
				case 24: return ((b[p] | (b[p + 1] << 8) | ((sbyte)b[p + 2] << 16))) / 8388608f;
				case 32: return BitConverter.ToInt32(b, p) / 2147483648f;
				default: throw new InvalidDataException("unsupported PCM bit depth " + bits);
			}
		}

		private static float[] Resample(float[] input, int fromRate, int toRate)
		{
			if (fromRate == toRate || input.Length == 0)
				return input;
			long outLength = (long)input.Length * toRate / fromRate;
			var output = new float[outLength];
			double step = (double)fromRate / toRate;
			for (long i = 0; i < outLength; i++)
			{
				double src = i * step;
				long i0 = (long)src;
				long i1 = Math.Min(i0 + 1, input.Length - 1);
				double t = src - i0;
				output[i] = (float)(input[i0] * (1 - t) + input[i1] * t);
			}
			return output;
		}
	}
}
