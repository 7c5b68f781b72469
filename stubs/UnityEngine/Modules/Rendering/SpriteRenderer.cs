// Stand-in for UnityEngine.SpriteRenderer (Unity engine): keeps its sprite, tint and flips; bounds follow the sprite.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		private Vector2 _size;

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }

		public Vector2 size
		{
			get
			{
				if (drawMode == SpriteDrawMode.Simple && sprite != null)
					return sprite.bounds.size;
				return _size;
			}
			set { _size = value; }
		}

		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
					return base.bounds;
				Bounds local = sprite.bounds;
				Vector3 scale = transform.lossyScale;
				Vector3 size = new Vector3(Mathf.Abs(local.size.x * scale.x), Mathf.Abs(local.size.y * scale.y), Mathf.Abs(local.size.z * scale.z));
				return new Bounds(transform.TransformPoint(local.center), size);
			}
		}
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
}
