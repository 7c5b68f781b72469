/*
 * Worker pool choice: ThreadPool at 0 or PlaygroundPool at 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ThreadPoolMethod
	{
		ThreadPool,
		PlaygroundPool
	}
	
}
