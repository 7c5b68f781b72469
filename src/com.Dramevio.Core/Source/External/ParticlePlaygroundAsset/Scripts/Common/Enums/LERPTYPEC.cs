/*
 * Chooses whether position, color or both are interpolated; both is 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum LERPTYPEC{
		PositionColor	=0,
		Position		=1,
		Color			=2
	}
	
}
