// Stand-in for UnityEngine.Timeline.TimelineAsset (Unity engine): a timeline of tracks (none in the stand-in), so its
// duration is 0 unless set.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public class TimelineAsset : PlayableAsset
	{
		private double _duration;

		public override double duration { get { return _duration; } }

		public double fixedDuration
		{
			get { return _duration; }
			set { _duration = value; }
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
		{
			return Playable.Null;
		}
	}
}
