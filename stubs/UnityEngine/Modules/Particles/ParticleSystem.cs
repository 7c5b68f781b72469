// Stand-in for UnityEngine.ParticleSystem (Unity engine): emits no particles; plays for main.duration (or until stopped
// when looping), measured with Time.time; module settings are stored.
using System;

namespace UnityEngine
{
	public sealed partial class ParticleSystem : Component
	{
		[NonSerialized] private bool _playing;
		[NonSerialized] private bool _paused;
		[NonSerialized] private float _startTime;
		[NonSerialized] private float _pausedAt;
		[NonSerialized] private bool _awoken;

		// Module settings (the modules are views onto these, as in Unity).
		internal float _duration = 5f;
		internal bool _loop = true;
		internal bool _playOnAwake = true;
		internal MinMaxCurve _startLifetime = new MinMaxCurve(5f);
		internal MinMaxCurve _startSpeed = new MinMaxCurve(5f);
		internal MinMaxCurve _startSize = new MinMaxCurve(1f);
		internal MinMaxGradient _startColor = new MinMaxGradient(Color.white);
		internal ParticleSystemSimulationSpace _simulationSpace = ParticleSystemSimulationSpace.Local;
		internal float _simulationSpeed = 1f;
		internal int _maxParticles = 1000;
		internal bool _emissionEnabled = true;
		internal MinMaxCurve _rateOverTime = new MinMaxCurve(10f);

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public int particleCount { get { return 0; } }

		private float Elapsed
		{
			get
			{
				Awaken();
				if (!_playing)
					return 0f;
				return ((_paused ? _pausedAt : Time.time) - _startTime) * _simulationSpeed;
			}
		}

		public bool isPlaying
		{
			get
			{
				float elapsed = Elapsed;
				if (!_playing || _paused)
					return false;
				if (_loop || elapsed < _duration)
					return true;
				_playing = false;
				return false;
			}
		}

		public bool isPaused { get { Awaken(); return _playing && _paused; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public bool isEmitting { get { return isPlaying; } }

		public float time
		{
			get
			{
				float elapsed = Elapsed;
				if (!_playing)
					return 0f;
				return _loop && _duration > 0f ? elapsed % _duration : Mathf.Min(elapsed, _duration);
			}
			set { _startTime = (_paused ? _pausedAt : Time.time) - value / Mathf.Max(_simulationSpeed, 1e-6f); }
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			_awoken = true;
			if (_playing && _paused)
			{
				_startTime += Time.time - _pausedAt;
				_paused = false;
			}
			else if (!isPlaying)
			{
				_playing = true;
				_paused = false;
				_startTime = Time.time;
			}
			if (withChildren)
				foreach (ParticleSystem child in Children())
					child.Play(false);
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			_awoken = true;
			_playing = false;
			_paused = false;
			if (withChildren)
				foreach (ParticleSystem child in Children())
					child.Stop(false, stopBehavior);
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			Awaken();
			if (_playing && !_paused)
			{
				_paused = true;
				_pausedAt = Time.time;
			}
			if (withChildren)
				foreach (ParticleSystem child in Children())
					child.Pause(false);
		}

		// There are no particles to remove.
		public void Clear() { }
		public void Clear(bool withChildren) { }

		public void Emit(int count) { }

		public void Simulate(float t) { Simulate(t, true, true); }

		public void Simulate(float t, bool withChildren, bool restart)
		{
			Awaken();
			if (restart || !_playing)
			{
				_playing = true;
				_startTime = Time.time;
			}
			_paused = true;
			_pausedAt = Time.time;
			_startTime -= t / Mathf.Max(_simulationSpeed, 1e-6f);
		}

		// Play on awake: the first time the system is looked at, it has been playing since it was made.
		private void Awaken()
		{
			if (_awoken)
				return;
			_awoken = true;
			if (_playOnAwake && gameObject != null && gameObject.activeInHierarchy)
			{
				_playing = true;
				_startTime = Time.time;
			}
		}

		private ParticleSystem[] Children()
		{
			ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>();
			var result = new System.Collections.Generic.List<ParticleSystem>();
			foreach (ParticleSystem system in all)
				if (system != this)
					result.Add(system);
			return result.ToArray();
		}
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
}
