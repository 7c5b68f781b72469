// Stand-in for UnityEngine.Playables.PlayableBehaviour (Unity engine): script logic of a playable.
namespace UnityEngine.Playables
{
	public abstract class PlayableBehaviour : IPlayableBehaviour
	{
		public virtual void OnGraphStart(Playable playable) { }
		public virtual void OnGraphStop(Playable playable) { }
		public virtual void OnPlayableCreate(Playable playable) { }
		public virtual void OnPlayableDestroy(Playable playable) { }
		public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
		public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
		public virtual void PrepareFrame(Playable playable, FrameData info) { }
		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
	}
}
