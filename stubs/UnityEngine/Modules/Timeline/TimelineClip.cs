// Stand-in for UnityEngine.Timeline.TimelineClip (Unity engine): a clip of a track, its playable asset from start
// (seconds) for its duration.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	[Serializable]
	public class TimelineClip
	{
		[SerializeField] private double m_Start;
		[SerializeField] private double m_Duration;
		[SerializeField] private PlayableAsset m_Asset;

		public double start { get { return m_Start; } set { m_Start = value; } }
		public double duration { get { return m_Duration; } set { m_Duration = value; } }
		public double end { get { return m_Start + m_Duration; } }
		public Object asset { get { return m_Asset; } set { m_Asset = value as PlayableAsset; } }
	}
}
