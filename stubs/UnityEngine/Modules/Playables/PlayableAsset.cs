// Stand-in for UnityEngine.Playables.PlayableAsset and IPlayableAsset (Unity engine): an asset that makes playables.
namespace UnityEngine.Playables
{
	public interface IPlayableAsset
	{
		double duration { get; }
		Playable CreatePlayable(PlayableGraph graph, GameObject owner);
	}

	public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
	{
		public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

		public virtual double duration { get { return 0.0; } }
	}
}
