/*
 * Threading choice in which Inherit at 0 comes before the other three choices.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ThreadMethodLocal
	{
		Inherit,
		NoThreads,
		OnePerSystem,
		OneForAll
	}
	
}
