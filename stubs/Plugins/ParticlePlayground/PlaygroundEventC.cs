// Stand-in for Particle Playground's event: raised when a particle dies.
using System;

namespace ParticlePlayground
{
	public class PlaygroundEventC
	{
		public event Action<PlaygroundEventParticle> particleEvent;

		internal void Raise(PlaygroundEventParticle particle)
		{
			if (particleEvent != null)
				particleEvent(particle);
		}
	}
}
