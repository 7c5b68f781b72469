// Stand-in for UnityEngine.Sprite (Unity engine): a rectangle of a texture with a pivot; bounds in world units.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Texture2D _texture;
		private Rect _rect;
		private Vector2 _pivot;
		private float _pixelsPerUnit = 100f;
		private Vector4 _border;

		// For blank placeholder sprites made by reflection: the whole of a blank texture, pivot in the centre.
		public Sprite()
		{
			_texture = new Texture2D();
			_rect = new Rect(0f, 0f, _texture.width, _texture.height);
			_pivot = new Vector2(_rect.width / 2f, _rect.height / 2f);
		}

		public Texture2D texture { get { return _texture; } }
		public Rect rect { get { return _rect; } }
		public Rect textureRect { get { return _rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		// Pivot in pixels from the rect's bottom-left corner, as Unity reports it.
		public Vector2 pivot { get { return _pivot; } }
		public float pixelsPerUnit { get { return _pixelsPerUnit; } }
		public Vector4 border { get { return _border; } }

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
				Vector3 center = new Vector3((_rect.width / 2f - _pivot.x) / _pixelsPerUnit, (_rect.height / 2f - _pivot.y) / _pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null)
				return null;
			var sprite = new Sprite();
			sprite._texture = texture;
			sprite._rect = rect;
			// The argument is normalized (0..1) within the rect.
			sprite._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite._pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			sprite._border = border;
			sprite.name = texture.name;
			return sprite;
		}
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }
}
