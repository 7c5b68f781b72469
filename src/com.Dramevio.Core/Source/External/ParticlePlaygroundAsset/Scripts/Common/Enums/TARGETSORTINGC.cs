/*
 * Target ordering: scrambled is 0, linear is 1 and reversed is 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TARGETSORTINGC{
		Scrambled=0,
		Linear=1,
		Reversed=2
	}
	
}
