// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): an animator controller asset with no states or clips.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
	}
}
