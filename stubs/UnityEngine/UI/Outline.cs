// Stand-in for UnityEngine.UI.Outline (Unity engine): a mesh effect that adds four offset copies of the vertices in the effect colour.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);

			int neededCapacity = verts.Count * 5;
			if (verts.Capacity < neededCapacity)
				verts.Capacity = neededCapacity;

			int start = 0;
			int end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);

			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);

			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);

			start = end;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
