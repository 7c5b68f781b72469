/*
 * Component threading choices, starting with work inside the particle calculation.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ThreadMethodComponent
	{
		InsideParticleCalculation,
		OnePerSystem,
		OneForAll
	}
	
}
