/*
 * Manipulator shapes: sphere is 0, box is 1 and infinite is 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MANIPULATORSHAPEC{
		Sphere		=0,
		Box			=1,
		Infinite	=2
	}
	
}
