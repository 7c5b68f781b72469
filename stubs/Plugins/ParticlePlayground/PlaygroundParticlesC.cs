// Stand-in for Particle Playground's particle system: emitted particles live for `lifetime` seconds, then die and raise the death event; nothing is drawn.
using UnityEngine;

namespace ParticlePlayground
{
	public class PlaygroundParticlesC : MonoBehaviour
	{
		public bool emit;
		public int particleCount;
		public float lifetime = 1f;
		internal readonly PlaygroundEventC Event = new PlaygroundEventC();
		private int _alive;
		private float _dieAt;

		public bool Emit(bool setEmission)
		{
			emit = setEmission;
			if (setEmission)
			{
				_alive = particleCount;
				_dieAt = Time.time + lifetime;
			}
			return setEmission;
		}

		public void Load(int snapshot)
		{
		}

		public void Kill(int index)
		{
			if (_alive > 0)
				_alive--;
		}

		private void Update()
		{
			if (_alive <= 0 || Time.time < _dieAt)
				return;
			for (; _alive > 0; _alive--)
				Event.Raise(new PlaygroundEventParticle());
		}
	}
}
