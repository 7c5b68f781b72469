// Stand-in for UnityEngine.CanvasRenderer (Unity engine): per-element render state of a UI Graphic (colour, alpha, material) kept, no drawing.
namespace UnityEngine
{
	[DisallowMultipleComponent]
	public sealed class CanvasRenderer : Component
	{
		[System.NonSerialized] private Color m_Color = Color.white;
		[System.NonSerialized] private Material m_Material;

		public bool cull { get; set; }

		public int materialCount
		{
			get { return 1; }
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetAlpha(float alpha)
		{
			m_Color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		public void SetMaterial(Material material, int index)
		{
			m_Material = material;
		}

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
		}

		// The material the element renders with: the one set, else its Graphic's.
		public Material GetMaterial()
		{
			return GetMaterial(0);
		}

		public Material GetMaterial(int index)
		{
			if (m_Material != null)
				return m_Material;
			var graphic = GetComponent<UI.Graphic>();
			return graphic != null ? graphic.materialForRendering : null;
		}

		public void Clear()
		{
		}
	}
}
