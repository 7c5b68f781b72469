/*
 * Turbulence noise: none is 0, simplex is 1 and Perlin is 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TURBULENCETYPE{
		None		=0,
		Simplex		=1,
		Perlin		=2
	}
	
}
