// Stand-in for Vuforia's ground-plane classes (PTC): a tap (from the host) on the plane finder's object is a hit on the
// ground there: it reports the plane found (automatic hit) and, in INTERACTIVE mode, an interactive hit.
using UnityEngine;
using UnityEngine.Events;

namespace Vuforia
{
	public enum HitTestMode
	{
		AUTOMATIC,
		INTERACTIVE
	}

	public class HitTestResult
	{
		public HitTestResult(Vector3 position)
		{
			Position = position;
		}

		public Vector3 Position { get; private set; }
	}

	public class HitTestEvent : UnityEvent<HitTestResult>
	{
	}

	public class AnchorBehaviour : MonoBehaviour
	{
	}

	public class ContentPositioningBehaviour : MonoBehaviour
	{
		public bool DuplicateStage;
		public AnchorBehaviour AnchorStage;

		public void PositionContentAtPlaneAnchor(HitTestResult hit)
		{
			AnchorStage.transform.position = hit.Position;
			AnchorStage.gameObject.SetActive(true);
		}
	}

	public class PlaneFinderBehaviour : MonoBehaviour
	{
		public HitTestMode HitTestMode;
		public GameObject PlaneIndicator;
		public HitTestEvent OnInteractiveHitTest = new HitTestEvent();
		public HitTestEvent OnAutomaticHitTest = new HitTestEvent();

		private void OnMouseDown()
		{
			var hit = new HitTestResult(transform.position);
			OnAutomaticHitTest.Invoke(hit);
			if (HitTestMode == HitTestMode.INTERACTIVE)
				OnInteractiveHitTest.Invoke(hit);
		}
	}
}
