/*
 * Event triggers: birth, death, collision or time, numbered 0 to 3.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum EVENTTYPEC{
		Birth		=0,
		Death		=1,
		Collision	=2,
		Time		=3
	}
	
}
