// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays its asset (a timeline) for the asset's
// duration, measured with Time.time. Each frame of play, every track's mixer has its clips' playables as inputs, those
// under the playhead weighing 1, and its behaviour processes the frame; nothing is animated.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour
	{
		[NonSerialized] private bool _playing;
		[NonSerialized] private bool _paused;
		[NonSerialized] private float _startTime;
		[NonSerialized] private float _pausedAt;
		[NonSerialized] private double _timeOffset;
		[NonSerialized] private List<KeyValuePair<Playable, TrackAsset>> _mixers;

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
			_mixers = null;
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

		private void Update()
		{
			if (_playing && !_paused)
				Evaluate();
		}

		public void Evaluate()
		{
			if (_mixers == null)
				RebuildGraph();
			double t = time;
			foreach (KeyValuePair<Playable, TrackAsset> mixer in _mixers)
			{
				for (int i = 0; i < mixer.Value.m_Clips.Count; i++)
					mixer.Key.SetInputWeight(i, t >= mixer.Value.m_Clips[i].start && t < mixer.Value.m_Clips[i].end ? 1f : 0f);
				var behaviour = mixer.Key.Node.Behaviour as IPlayableBehaviour;
				if (behaviour != null)
					behaviour.ProcessFrame(mixer.Key, new FrameData { deltaTime = Time.deltaTime, weight = 1f, effectiveWeight = 1f, effectiveSpeed = 1f }, null);
			}
		}

		public void RebuildGraph()
		{
			_mixers = new List<KeyValuePair<Playable, TrackAsset>>();
			TimelineAsset timeline = playableAsset as TimelineAsset;
			if (timeline == null)
				return;
			PlayableGraph graph = PlayableGraph.Create(name);
			foreach (TrackAsset track in timeline.m_Tracks)
			{
				Playable mixer = track.CreateTrackMixer(graph, gameObject, track.m_Clips.Count);
				if (mixer.IsNull() || track.muted)
					continue;
				for (int i = 0; i < track.m_Clips.Count; i++)
				{
					var asset = track.m_Clips[i].asset as PlayableAsset;
					mixer.Node.Inputs[i] = asset != null ? asset.CreatePlayable(graph, gameObject).Node : null;
				}
				_mixers.Add(new KeyValuePair<Playable, TrackAsset>(mixer, track));
			}
		}
	}

	public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
}
