// Stand-in for Particle Playground's follower: an object that follows a particle.
namespace ParticlePlayground
{
	public class PlaygroundFollower
	{
	}
}
