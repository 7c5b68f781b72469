// Stand-in for UnityEngine.UI.ContentSizeFitter (Unity engine): fit modes kept as state; no layout pass runs here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
		}

		public virtual void SetLayoutHorizontal()
		{
		}

		public virtual void SetLayoutVertical()
		{
		}
	}
}
