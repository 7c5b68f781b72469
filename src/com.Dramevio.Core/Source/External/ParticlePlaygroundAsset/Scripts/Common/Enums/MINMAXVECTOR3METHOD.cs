/*
 * Rectangular or spherical ranges, each with a linear variant; implicitly numbered 0 to 3.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MINMAXVECTOR3METHOD{
		Rectangular,
		RectangularLinear,
		Spherical,
		SphericalLinear
	}
	
}
