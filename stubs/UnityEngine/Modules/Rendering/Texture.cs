// Stand-in for UnityEngine.Texture (Unity engine): size and sampling settings of an image; nothing is uploaded.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;

		// RGBA pixels, row 0 at the bottom as in Unity; created on demand.
		internal Color[] _pixels;

		internal Color[] Pixels
		{
			get
			{
				int count = Mathf.Max(0, _width * _height);
				if (_pixels == null || _pixels.Length != count)
				{
					var pixels = new Color[count];
					for (int i = 0; i < count; i++)
						pixels[i] = Color.white;
					_pixels = pixels;
				}
				return _pixels;
			}
		}

		// Bilinear sample at normalized coordinates (u, v), clamped.
		internal Color Sample(float u, float v)
		{
			Color[] p = Pixels;
			if (p.Length == 0)
				return Color.clear;
			float x = Mathf.Clamp(u * _width - 0.5f, 0f, _width - 1);
			float y = Mathf.Clamp(v * _height - 0.5f, 0f, _height - 1);
			int x0 = (int)x, y0 = (int)y;
			int x1 = Mathf.Min(x0 + 1, _width - 1), y1 = Mathf.Min(y0 + 1, _height - 1);
			float tx = x - x0, ty = y - y0;
			Color bottom = Color.Lerp(p[y0 * _width + x0], p[y0 * _width + x1], tx);
			Color top = Color.Lerp(p[y1 * _width + x0], p[y1 * _width + x1], tx);
			return Color.Lerp(bottom, top, ty);
		}
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
}
