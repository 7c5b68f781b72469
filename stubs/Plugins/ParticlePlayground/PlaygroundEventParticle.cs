// Stand-in for Particle Playground's event particle: the particle an event is about.
namespace ParticlePlayground
{
	public class PlaygroundEventParticle
	{
	}
}
