/*
 * Math operation applied: sine, cosine, lerp, add or subtract, numbered 0 to 4.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MATHMANIPULATORTYPE{
		Sin			=	0,
		Cos			=	1,
		Lerp		=	2,
		Add			=	3,
		Subtract	=	4
	}
	
}
