// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine): the graph that owns playables; it is never evaluated.
namespace UnityEngine.Playables
{
	public struct PlayableGraph
	{
		private object _id;

		public static PlayableGraph Create() { return Create(null); }

		public static PlayableGraph Create(string name)
		{
			var graph = new PlayableGraph();
			graph._id = name ?? "";
			return graph;
		}

		public bool IsValid() { return _id != null; }
		public bool IsPlaying() { return false; }
		public void Play() { }
		public void Stop() { }
		public void Evaluate() { }
		public void Evaluate(float deltaTime) { }
		public void Destroy() { _id = null; }
	}
}
