/*
 * Transition curves linear, ease-in and ease-out, numbered 0 to 2, with no Inherit option.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TRANSITIONTYPEC{
		Linear		=0,
		EaseIn		=1,
		EaseOut		=2
	}
	
}
