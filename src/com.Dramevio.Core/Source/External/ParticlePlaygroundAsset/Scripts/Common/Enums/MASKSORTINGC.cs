/*
 * Mask ordering: linear, reversed or scrambled, numbered 0 to 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum MASKSORTINGC{
		Linear		=0,
		Reversed	=1,
		Scrambled	=2
	}
	
}
