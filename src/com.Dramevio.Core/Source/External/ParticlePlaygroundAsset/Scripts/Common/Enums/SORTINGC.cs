/*
 * Eight orderings, numbered explicitly from Scrambled at 0 to Custom at 7.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum SORTINGC{
		Scrambled=0,
		ScrambledLinear=1,
		Burst=2,
		Linear=3,
		Reversed=4,
		NearestNeighbor=5,
		NearestNeighborReversed=6,
		Custom=7
	}
	
}
