// Stand-in for UnityEngine.UI.Graphic (Unity engine): base of the drawable UI elements; colour, material and raycast target kept as state, drawing is a no-op.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public int depth
		{
			get { return -1; }
		}

		public RectTransform rectTransform
		{
			get
			{
				var rt = transform as RectTransform;
				return rt != null ? rt : GetComponent<RectTransform>();
			}
		}

		// The nearest enabled Canvas at or above this object.
		public Canvas canvas
		{
			get
			{
				Transform t = transform;
				while (t != null)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null && c.enabled && c.gameObject.activeInHierarchy)
						return c;
					t = t.parent;
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value)
					return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetNativeSize()
		{
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform != null ? rectTransform.rect : new Rect();
		}

		// Unity tweens the CanvasRenderer's colour (not Graphic.color); here the tween ends at once.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			CanvasRenderer cr = canvasRenderer;
			if (cr == null || (!useRGB && !useAlpha))
				return;
			Color current = cr.GetColor();
			Color result = targetColor;
			if (!useRGB)
				result = new Color(current.r, current.g, current.b, targetColor.a);
			else if (!useAlpha)
				result = new Color(targetColor.r, targetColor.g, targetColor.b, current.a);
			cr.SetColor(result);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}
	}
}
