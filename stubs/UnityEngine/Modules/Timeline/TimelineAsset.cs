// Stand-in for UnityEngine.Timeline.TimelineAsset (Unity engine): a timeline of tracks (given in its asset JSON:
// "m_Tracks": [{"type": "PlayAudioClipTrack", "m_Clips": [{"m_Start": 0, "m_Duration": 1, "m_Asset": {"type": ...}}]}]);
// it lasts until its last clip ends, unless a fixed duration is set.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public class TimelineAsset : PlayableAsset
	{
		private double _duration;
		[SerializeField] internal List<TrackAsset> m_Tracks = new List<TrackAsset>();

		public override double duration
		{
			get
			{
				double end = _duration;
				if (end <= 0.0)
					foreach (TrackAsset track in m_Tracks)
						foreach (TimelineClip clip in track.m_Clips)
							end = System.Math.Max(end, clip.end);
				return end;
			}
		}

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
