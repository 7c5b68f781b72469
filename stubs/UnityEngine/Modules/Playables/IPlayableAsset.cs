// Stand-in for UnityEngine.Playables.IPlayableAsset (Unity engine): an asset that makes playables.
namespace UnityEngine.Playables
{
	public interface IPlayableAsset
	{
		double duration { get; }
		Playable CreatePlayable(PlayableGraph graph, GameObject owner);
	}
}
