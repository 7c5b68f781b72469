// Stand-in for UnityEngine.Timeline.ITimelineClipAsset and ClipCaps (Unity engine): what a timeline clip supports.
using System;

namespace UnityEngine.Timeline
{
	public interface ITimelineClipAsset
	{
		ClipCaps clipCaps { get; }
	}

	[Flags]
	public enum ClipCaps
	{
		None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = 31
	}
}
