/*
 * Sets whether a math manipulator clamps input, output or nothing, with nothing at 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MATHMANIPULATORCLAMP{
		None		=0,
		ClampInValue= 1,
		ClampOutValue = 2 
	}
	
}
