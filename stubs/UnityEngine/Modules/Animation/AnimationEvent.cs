// Stand-in for UnityEngine.AnimationEvent (Unity engine): the argument of a function called from an animation clip.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public string functionName { get; set; } = "";
		public float time { get; set; }
		public AnimatorStateInfo animatorStateInfo { get; internal set; }
		public AnimatorClipInfo animatorClipInfo { get; internal set; }
	}
}
