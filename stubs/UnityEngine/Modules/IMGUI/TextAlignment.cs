// Stand-in for UnityEngine.TextAlignment (Unity engine): alignment of the lines of a TextMesh.
namespace UnityEngine
{
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
}
