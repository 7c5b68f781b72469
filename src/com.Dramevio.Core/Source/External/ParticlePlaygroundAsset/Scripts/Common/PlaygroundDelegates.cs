/*
 * Callback signatures that receive a follower or an event particle.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public delegate void OnPlaygroundFollower(PlaygroundFollower follower);
	
	public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);
	
}
