// Stand-in for UnityEngine.AnimatorClipInfo (Unity engine): a clip and its blend weight.
namespace UnityEngine
{
	public struct AnimatorClipInfo
	{
		private AnimationClip _clip;
		private float _weight;

		public AnimatorClipInfo(AnimationClip clip, float weight)
		{
			_clip = clip;
			_weight = weight;
		}

		public AnimationClip clip { get { return _clip; } }
		public float weight { get { return _weight; } }
	}
}
