/*
 * Property a math manipulator changes: size, rotation, velocity or position.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MATHMANIPULATORPROPERTY{
		Size		=	0,
		Rotation	=	1,
		Velocity	=	2,
		Position	=	3
	}
	
}
