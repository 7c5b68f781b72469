/*
 * Manipulator property transitions: none, lerp or linear, numbered from 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MANIPULATORPROPERTYTRANSITIONC{
		None		=0,
		Lerp		=1,
		Linear		=2
	}
	
}
