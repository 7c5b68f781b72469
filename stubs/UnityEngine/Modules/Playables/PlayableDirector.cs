// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays its asset (a timeline) for the asset's
// duration, measured with Time.time; nothing is animated.
using System;

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour
	{
		[NonSerialized] private bool _playing;
		[NonSerialized] private bool _paused;
		[NonSerialized] private float _startTime;
		[NonSerialized] private float _pausedAt;
		[NonSerialized] private double _timeOffset;

		public PlayableAsset playableAsset { get; set; }
		public bool playOnAwake { get; set; } = true;
		public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
		public double initialTime { get; set; }

		public event Action<PlayableDirector> played;
		public event Action<PlayableDirector> paused;
		public event Action<PlayableDirector> stopped;

		public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }

		public double time
		{
			get
			{
				if (!_playing)
					return _timeOffset;
				double t = _timeOffset + ((_paused ? _pausedAt : Time.time) - _startTime);
				if (extrapolationMode == DirectorWrapMode.Loop && duration > 0.0)
					return t % duration;
				return Math.Min(t, duration);
			}
			set
			{
				_timeOffset = value;
				_startTime = _paused ? _pausedAt : Time.time;
			}
		}

		public void Play()
		{
			_playing = true;
			_paused = false;
			_timeOffset = initialTime;
			_startTime = Time.time;
			if (played != null)
				played(this);
		}

		public void Play(PlayableAsset asset)
		{
			playableAsset = asset;
			Play();
		}

		public void Pause()
		{
			if (_playing && !_paused)
			{
				_paused = true;
				_pausedAt = Time.time;
				if (paused != null)
					paused(this);
			}
		}

		public void Resume()
		{
			if (_playing && _paused)
			{
				_startTime += Time.time - _pausedAt;
				_paused = false;
			}
		}

		public void Stop()
		{
			bool was = _playing;
			_playing = false;
			_paused = false;
			_timeOffset = initialTime;
			if (was && stopped != null)
				stopped(this);
		}

		public void Evaluate() { }
		public void RebuildGraph() { }
	}

	public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
}
