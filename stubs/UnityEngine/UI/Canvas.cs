// Stand-in for UnityEngine.Canvas (Unity engine): the root of a UI tree; render settings kept as state.
using System;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] private Camera m_Camera;
		[SerializeField] private float m_PlaneDistance = 100f;
		[SerializeField] private bool m_PixelPerfect;
		[SerializeField] private bool m_OverrideSorting;
		[SerializeField] private int m_SortingOrder;
		[SerializeField] private string m_SortingLayerName = "Default";
		[SerializeField] private int m_SortingLayerID;
		[SerializeField] private int m_TargetDisplay;
		[SerializeField] private float m_ScaleFactor = 1f;
		[SerializeField] private float m_ReferencePixelsPerUnit = 100f;

		public static event Action willRenderCanvases;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; }
		}

		public bool pixelPerfect
		{
			get { return m_PixelPerfect; }
			set { m_PixelPerfect = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = value; }
		}

		public int targetDisplay
		{
			get { return m_TargetDisplay; }
			set { m_TargetDisplay = value; }
		}

		// A nested canvas takes the root's scale factor, as in Unity.
		public float scaleFactor
		{
			get { return isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		public bool isRootCanvas
		{
			get { return FindParentCanvas() == null; }
		}

		// The top-most enabled canvas above (or this one).
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				Canvas parent = FindParentCanvas();
				while (parent != null)
				{
					root = parent;
					parent = parent.FindParentCanvas();
				}
				return root;
			}
		}

		private Canvas FindParentCanvas()
		{
			Transform t = transform.parent;
			while (t != null)
			{
				var c = t.GetComponent<Canvas>();
				if (c != null && c.enabled)
					return c;
				t = t.parent;
			}
			return null;
		}

		public static void ForceUpdateCanvases()
		{
			if (willRenderCanvases != null)
				willRenderCanvases();
		}
	}
}
