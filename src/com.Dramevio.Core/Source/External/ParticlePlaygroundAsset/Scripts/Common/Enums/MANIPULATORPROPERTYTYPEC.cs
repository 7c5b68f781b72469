/*
 * Lists the properties a manipulator can affect, each with a fixed number, from None at 0 to Math
 * at 17.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MANIPULATORPROPERTYTYPEC{
		None			=0,
		Color			=1,
		Velocity		=2,
		AdditiveVelocity =3,
		Size			=4,
		Target			=5,
		Death			=6,
		Attractor		=7,
		Gravitational	=8,
		Repellent		=9,
		LifetimeColor	=10,
		Vortex			=11,
		MeshTarget		=12,
		SkinnedMeshTarget=13,
		Turbulence		=14,
		StateTarget		=15,
		SplineTarget	=16,
		Math			=17
	}
	
}
