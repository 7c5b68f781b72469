// Stand-in for UnityEngine.UI.MaskableGraphic (Unity engine): a Graphic that masks can clip (clipping is a no-op).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] private bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}
}
