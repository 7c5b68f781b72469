// Stand-in for UnityEngine.AnimationClip (Unity engine): a clip with no curves, so it ends at once (length 0).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get { return 0f; } }

		// Sampling poses the object from the clip's curves; the stand-in clip has none.
		public void SampleAnimation(GameObject go, float time) { }
	}
}
