// Stand-in for the BroadVoice32 codec plugin: a WAV input is copied as is; BV32 frames (20 bytes per 80 samples at 16 kHz)
// become that many samples of silence, since the codec itself is not available.
using System.IO;
using System.Text;

public static class BV32Converter
{
	public static void DecodeFile(string bvPath, string wavPath)
	{
		byte[] data = File.ReadAllBytes(bvPath);
		if (data.Length >= 4 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
		{
			File.WriteAllBytes(wavPath, data);
			return;
		}
		int samples = data.Length / 20 * 80;
		using (var w = new BinaryWriter(File.Create(wavPath)))
		{
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + samples * 2);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(16000);
			w.Write(32000);
			w.Write((short)2);
			w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(samples * 2);
			w.Write(new byte[samples * 2]);
		}
	}
}
