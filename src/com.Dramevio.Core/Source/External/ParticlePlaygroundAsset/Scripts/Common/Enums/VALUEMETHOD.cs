/*
 * A constant value, or a random value between two values; Constant is 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum VALUEMETHOD{
		Constant,
		RandomBetweenTwoValues
	}
	
}
