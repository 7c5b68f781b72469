// Stand-in for Particle Playground's manager: gives the events of a particle system.
namespace ParticlePlayground
{
	public static class PlaygroundC
	{
		public static PlaygroundEventC GetEvent(int eventNumber, PlaygroundParticlesC playgroundParticles)
		{
			return playgroundParticles.Event;
		}
	}
}
