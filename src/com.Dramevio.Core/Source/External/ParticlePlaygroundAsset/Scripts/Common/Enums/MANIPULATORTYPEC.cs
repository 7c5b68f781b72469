/*
 * Manipulator kinds, numbered explicitly from None at 0 to Vortex at 6.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MANIPULATORTYPEC{
		None				=0,
		Attractor			=1,
		AttractorGravitational=2,
		Repellent			=3,
		Property			=4,
		Combined			=5,
		Vortex				=6
	}
	
}
