// Stand-in for UnityEngine.Timeline.TrackClipTypeAttribute (Unity engine): the clip type a track holds.
using System;

namespace UnityEngine.Timeline
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TrackClipTypeAttribute : Attribute
	{
		public readonly Type inspectedType;
		public readonly bool allowAutoCreate;

		public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) { }

		public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate)
		{
			inspectedType = clipClass;
			this.allowAutoCreate = allowAutoCreate;
		}
	}
}
