// Stand-in for UnityEngine.ParticleSystem.MainModule (Unity engine): a view onto the system's main settings.
namespace UnityEngine
{
	public sealed partial class ParticleSystem
	{
		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system) { _system = system; }

			public float duration { get { return _system._duration; } set { _system._duration = value; } }
			public bool loop { get { return _system._loop; } set { _system._loop = value; } }
			public bool playOnAwake { get { return _system._playOnAwake; } set { _system._playOnAwake = value; } }
			public MinMaxCurve startLifetime { get { return _system._startLifetime; } set { _system._startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return _system._startSpeed; } set { _system._startSpeed = value; } }
			public MinMaxCurve startSize { get { return _system._startSize; } set { _system._startSize = value; } }
			public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return _system._simulationSpace; } set { _system._simulationSpace = value; } }
			public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
			public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return _system._rateOverTime; } set { _system._rateOverTime = value; } }
		}
	}
}
