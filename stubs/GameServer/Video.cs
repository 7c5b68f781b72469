// Stand-in for the game's backend: the video host's files, each a bare MP4 (ftyp + moov/mvhd) that says how long it runs.
using System.IO;
using System.Text;

namespace GameServer
{
	public static class Video
	{
		/// <summary>The reward videos under the video host's videos/{quality}/ folders: each runs 2 s.</summary>
		public static Reply Handle(string path)
		{
			return path.Contains("/videos/") && path.EndsWith(".mp4") ? Reply.Bytes(Mp4(2000), "video/mp4") : null;
		}

		public static byte[] Mp4(int milliseconds)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			Box(w, "ftyp", 24);
			w.Write(Encoding.ASCII.GetBytes("isom"));
			BigEndian(w, 512);
			w.Write(Encoding.ASCII.GetBytes("isommp41"));
			Box(w, "moov", 116);
			Box(w, "mvhd", 108);
			w.Write(new byte[12]); // version 0, flags, creation and modification times
			BigEndian(w, 1000); // timescale: ms
			BigEndian(w, milliseconds);
			w.Write(new byte[80]); // rate, volume, matrix, next track id: unused here
			return ms.ToArray();
		}

		private static void Box(BinaryWriter w, string type, int size)
		{
			BigEndian(w, size);
			w.Write(Encoding.ASCII.GetBytes(type));
		}

		private static void BigEndian(BinaryWriter w, int value)
		{
			w.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}
	}
}
