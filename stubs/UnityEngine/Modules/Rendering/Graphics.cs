// Stand-in for UnityEngine.Graphics (Unity engine): Blit copies (and scales) pixels between the stand-in's textures;
// nothing is drawn.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null)
				return;
			Color[] target = dest.Pixels;
			int w = dest.width, h = dest.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					target[y * w + x] = source.Sample((x + 0.5f) / w, (y + 0.5f) / h);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			Blit(source, dest);
		}
	}
}
