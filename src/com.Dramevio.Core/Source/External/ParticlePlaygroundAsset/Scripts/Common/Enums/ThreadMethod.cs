/*
 * Threading strategies, with NoThreads at 0 and Automatic last at 3.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ThreadMethod
	{
		NoThreads,
		OnePerSystem,
		OneForAll,
		Automatic
	}
	
}
