/*
 * Chooses local or lossy scale, with Local as the default at 0.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ScaleMethod{
		Local,
		Lossy
	}
	
}
