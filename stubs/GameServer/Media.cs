// Stand-in for the game's backend: the media host's files (pictures, sounds, videos, asset bundles) as small blank files of the right kind.
using System;
using System.IO;
using System.Text;

namespace GameServer
{
	public static class Media
	{
		// a 1×1 transparent PNG
		private static readonly byte[] _png = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		public static Reply Placeholder(string path)
		{
			var ext = Path.GetExtension(path).ToLowerInvariant();
			switch (ext)
			{
				case ".png":
					return Reply.Bytes(_png, "image/png");
				case ".jpg":
				case ".jpeg":
					return Reply.Bytes(_png, "image/png");
				case ".wav":
					return Reply.Bytes(SilentWav(0.25), "audio/wav");
				case ".mp3":
					return Reply.Bytes(SilentMp3Frames(10), "audio/mpeg");
				case ".ogg":
					return Reply.Bytes(SilentWav(0.25), "audio/wav");
				case ".json":
					return Reply.Bytes(Encoding.UTF8.GetBytes("{}"), "application/json");
				case ".txt":
				case ".xml":
					return Reply.Bytes(Encoding.UTF8.GetBytes(""), "text/plain");
				case ".mp4":
					return Reply.Bytes(Video.Mp4(2000), "video/mp4");
				default:
					// asset bundles (no extension, .prefab): a named blank
					return Reply.Bytes(Encoding.UTF8.GetBytes("placeholder:" + path), "application/octet-stream");
			}
		}

		/// <summary>A mono 16-bit 16 kHz WAV of silence.</summary>
		public static byte[] SilentWav(double seconds)
		{
			const int rate = 16000;
			var samples = (int)(rate * seconds);
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + samples * 2);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(rate);
			w.Write(rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(samples * 2);
			w.Write(new byte[samples * 2]);
			w.Flush();
			return ms.ToArray();
		}

		/// <summary>MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz) of silence.</summary>
		public static byte[] SilentMp3Frames(int frames)
		{
			const int frameLength = 417;
			var data = new byte[frameLength * frames];
			for (var i = 0; i < frames; i++)
			{
				data[i * frameLength] = 0xFF;
				data[i * frameLength + 1] = 0xFB;
				data[i * frameLength + 2] = 0x90;
				data[i * frameLength + 3] = 0x64;
			}
			return data;
		}
	}
}
