// Stand-in for UnityEngine.UI.RawImage (Unity engine): a texture graphic; texture and uvRect kept as state, drawing is a no-op.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; SetVerticesDirty(); }
		}

		public override Texture mainTexture
		{
			get { return m_Texture; }
		}
	}
}
