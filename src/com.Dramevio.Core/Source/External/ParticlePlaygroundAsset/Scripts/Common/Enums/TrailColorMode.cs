/*
 * Trail coloring by lifetime, which is 0, or by point array, which is 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TrailColorMode{
		Lifetime,
		PointArray
	}
	
}
