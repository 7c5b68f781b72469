/*
 * Transition curve options, with Inherit at 0 ahead of Linear and the two eases.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum INDIVIDUALTRANSITIONTYPEC{
		Inherit		=0,
		Linear		=1,
		EaseIn		=2,
		EaseOut		=3
	}
	
}
