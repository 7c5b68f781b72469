// Stand-in for UnityEngine.GradientColorKey (Unity engine): colour key of a Gradient.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}
}
