// Stand-in for UnityEngine.Texture2D (Unity engine): a real pixel array (GetPixel(s)/SetPixel(s)/ReadPixels), PNG
// encoding of it, and image loading that takes the size from the PNG/JPEG header (pixels stay white).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private byte[] _loadedBytes;

		// For blank placeholder textures made by reflection: 4x4 white, like Texture2D.whiteTexture.
		public Texture2D() : this(4, 4) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			_width = Mathf.Max(0, width);
			_height = Mathf.Max(0, height);
			format = textureFormat;
			name = "";
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
			: this(width, height, textureFormat, mipChain) { }

		public TextureFormat format { get; private set; }

		public Color GetPixel(int x, int y)
		{
			if (_width == 0 || _height == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, _width - 1);
			y = Mathf.Clamp(y, 0, _height - 1);
			return Pixels[y * _width + x];
		}

		public Color GetPixelBilinear(float u, float v) { return Sample(u, v); }

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}

		public Color32[] GetPixels32()
		{
			Color[] p = Pixels;
			var result = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++)
				result[i] = p[i];
			return result;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height)
				return;
			Pixels[y * _width + x] = color;
			_loadedBytes = null;
		}

		public void SetPixels(Color[] colors)
		{
			Color[] p = Pixels;
			if (colors == null || colors.Length < p.Length)
				throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			Array.Copy(colors, p, p.Length);
			_loadedBytes = null;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] p = Pixels;
			if (colors == null || colors.Length < p.Length)
				throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture");
			for (int i = 0; i < p.Length; i++)
				p[i] = colors[i];
			_loadedBytes = null;
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Copies from RenderTexture.active (or the screen, which is black) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture active = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					int sx = (int)source.x + i, sy = (int)source.y + j;
					Color c = Color.black;
					if (active != null && sx >= 0 && sy >= 0 && sx < active.width && sy < active.height)
						c = active.Pixels[sy * active.width + sx];
					SetPixel(destX + i, destY + j, c);
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		public bool Resize(int width, int height)
		{
			_width = Mathf.Max(0, width);
			_height = Mathf.Max(0, height);
			_pixels = null;
			_loadedBytes = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		// Takes the size from a PNG or JPEG header; the pixels stay white but EncodeToPNG/JPG give the bytes back.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (data == null || !ImageHeader.TryGetSize(data, out w, out h))
			{
				// Unity shows a red-question-mark 8x8 texture for undecodable data.
				Resize(8, 8);
				return false;
			}
			Resize(w, h);
			_loadedBytes = (byte[])data.Clone();
			return true;
		}

		public byte[] EncodeToPNG()
		{
			if (_loadedBytes != null && ImageHeader.IsPng(_loadedBytes))
				return (byte[])_loadedBytes.Clone();
			return ImageHeader.EncodePng(_width, _height, Pixels);
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }

		// No JPEG encoder in the stand-in: loaded JPEG bytes come back, else PNG bytes.
		public byte[] EncodeToJPG(int quality)
		{
			if (_loadedBytes != null && !ImageHeader.IsPng(_loadedBytes))
				return (byte[])_loadedBytes.Clone();
			return EncodeToPNG();
		}
	}

	internal static class ImageHeader
	{
		public static bool IsPng(byte[] d)
		{
			return d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G';
		}

		public static bool TryGetSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (IsPng(d))
			{
				width = BigEndian(d, 16);
				height = BigEndian(d, 20);
				return width > 0 && height > 0;
			}
			if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int p = 2;
				while (p + 9 < d.Length)
				{
					if (d[p] != 0xFF)
					{
						p++;
						continue;
					}
					byte marker = d[p + 1];
					if (marker == 0xFF)
					{
						p++;
						continue;
					}
					int length = (d[p + 2] << 8) | d[p + 3];
					bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (sof)
					{
						height = (d[p + 5] << 8) | d[p + 6];
						width = (d[p + 7] << 8) | d[p + 8];
						return width > 0 && height > 0;
					}
					p += 2 + length;
				}
			}
			return false;
		}

		public static byte[] EncodePng(int width, int height, Color[] pixels)
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) // PNG rows go top-down
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			var compressed = new MemoryStream();
			using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
				raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, width);
			WriteBigEndian(ihdr, 4, height);
			ihdr[8] = 8;  // bit depth
			ihdr[9] = 6;  // RGBA
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", compressed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			WriteBigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length);
			var tail = new byte[4];
			WriteBigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte[] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return crc;
		}

		private static int BigEndian(byte[] d, int p)
		{
			return (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
		}

		private static void WriteBigEndian(byte[] d, int p, int v)
		{
			d[p] = (byte)(v >> 24);
			d[p + 1] = (byte)(v >> 16);
			d[p + 2] = (byte)(v >> 8);
			d[p + 3] = (byte)v;
		}
	}
}
