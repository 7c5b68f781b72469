// Stand-in for UnityEngine.UI.BaseMeshEffect (Unity engine): base of the mesh effects (Shadow, Outline) on a Graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
				graphic.SetVerticesDirty();
		}

		protected override void OnDisable()
		{
			if (graphic != null)
				graphic.SetVerticesDirty();
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
