/*
 * Birth from birth positions, which is 0, or from particle positions, which is 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum SOURCEBIRTHMETHOD{
		BirthPositions		=0,
		ParticlePositions	=1
	}
	
}
