// Stand-in for UnityEngine.UI.Image (Unity engine): a sprite graphic; sprite, type and fill settings kept as state, drawing is a no-op.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		public enum OriginHorizontal
		{
			Left,
			Right
		}

		public enum OriginVertical
		{
			Bottom,
			Top
		}

		public enum Origin90
		{
			BottomLeft,
			TopLeft,
			TopRight,
			BottomRight
		}

		public enum Origin180
		{
			Bottom,
			Left,
			Top,
			Right
		}

		public enum Origin360
		{
			Bottom,
			Right,
			Top,
			Left
		}

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private bool m_PreserveAspect;
		[SerializeField] private bool m_FillCenter = true;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1.0f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;
		[SerializeField] private float m_AlphaHitTestMinimumThreshold;
		[SerializeField] private float m_PixelsPerUnitMultiplier = 1.0f;

		[System.NonSerialized] private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
			set
			{
				if (m_OverrideSprite == value)
					return;
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; SetVerticesDirty(); }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; SetVerticesDirty(); }
		}

		public bool fillCenter
		{
			get { return m_FillCenter; }
			set { m_FillCenter = value; SetVerticesDirty(); }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set
			{
				if (m_FillMethod == value)
					return;
				m_FillMethod = value;
				m_FillOrigin = 0;
				SetVerticesDirty();
			}
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; SetVerticesDirty(); }
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; SetVerticesDirty(); }
		}

		public float alphaHitTestMinimumThreshold
		{
			get { return m_AlphaHitTestMinimumThreshold; }
			set { m_AlphaHitTestMinimumThreshold = value; }
		}

		public float pixelsPerUnitMultiplier
		{
			get { return m_PixelsPerUnitMultiplier; }
			set { m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); }
		}

		public bool hasBorder
		{
			get { return false; }
		}

		public override Texture mainTexture
		{
			get
			{
				Sprite s = overrideSprite;
				return s != null ? s.texture : null;
			}
		}

		// Layout sizes: the sprite's own size is unknown (blank art), so 0 as for an image without a sprite.
		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth { get { return 0; } }

		public virtual float preferredWidth { get { return 0; } }

		public virtual float flexibleWidth { get { return -1; } }

		public virtual float minHeight { get { return 0; } }

		public virtual float preferredHeight { get { return 0; } }

		public virtual float flexibleHeight { get { return -1; } }

		public virtual int layoutPriority { get { return 0; } }
	}
}
