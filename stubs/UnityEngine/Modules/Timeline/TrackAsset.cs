// Stand-in for UnityEngine.Timeline.TrackAsset (Unity engine): a timeline track and its clips; its mixer is made on
// request.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public abstract class TrackAsset : PlayableAsset
	{
		public bool muted { get; set; }
		[SerializeField] internal List<TimelineClip> m_Clips = new List<TimelineClip>();

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return Playable.Null;
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
		{
			return Playable.Null;
		}
	}
}
