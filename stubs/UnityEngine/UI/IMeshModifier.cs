// Stand-in for UnityEngine.UI.IMeshModifier (Unity engine): a component that edits a Graphic's mesh.
namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}
}
