// Stand-in for UnityEngine.Timeline.TrackColorAttribute (Unity engine): a track's colour in the editor.
using System;

namespace UnityEngine.Timeline
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TrackColorAttribute : Attribute
	{
		private readonly Color _color;

		public TrackColorAttribute(float r, float g, float b)
		{
			_color = new Color(r, g, b);
		}

		public Color color { get { return _color; } }
	}
}
