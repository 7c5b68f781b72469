// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a renderer of a skinned mesh (nothing is drawn).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}
}
