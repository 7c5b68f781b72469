/*
 * Bending reference: source position or particle delta position, numbered from 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum VELOCITYBENDINGTYPEC{
		SourcePosition,
		ParticleDeltaPosition
	}
	
}
