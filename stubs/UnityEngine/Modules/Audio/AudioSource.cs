// Stand-in for UnityEngine.AudioSource (Unity engine): nothing is heard; a clip "plays" for its length measured
// with Time.time (so a raised timeScale shortens the wait), looping clips play until stopped.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[NonSerialized] private bool _playing;
		[NonSerialized] private bool _paused;
		[NonSerialized] private float _startTime;
		[NonSerialized] private float _pausedAt;
		private AudioClip _clip;

		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				if (_clip != value)
					_playing = false;
				_clip = value;
			}
		}

		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		private float ClipLength { get { return _clip == null ? 0f : _clip.length; } }

		private float Elapsed
		{
			get
			{
				if (!_playing)
					return 0f;
				float now = _paused ? _pausedAt : Time.time;
				return now - _startTime;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!_playing || _paused || _clip == null)
					return false;
				float elapsed = Elapsed;
				if (elapsed < 0f)
					return true; // PlayDelayed, still waiting: Unity reports it playing
				if (loop)
					return ClipLength > 0f;
				if (elapsed < ClipLength)
					return true;
				_playing = false;
				return false;
			}
		}

		public float time
		{
			get
			{
				float len = ClipLength;
				float elapsed = Elapsed;
				if (!_playing || len <= 0f || elapsed <= 0f)
					return 0f;
				float t = loop ? elapsed % len : Mathf.Min(elapsed, len);
				return pitch < 0f ? len - t : t;
			}
			set
			{
				float now = _paused ? _pausedAt : Time.time;
				_startTime = now - value;
			}
		}

		public void Play()
		{
			_playing = true;
			_paused = false;
			_startTime = Time.time;
		}

		public void Play(ulong delay)
		{
			PlayDelayed(delay / 44100f);
		}

		public void PlayDelayed(float delay)
		{
			Play();
			_startTime = Time.time + Mathf.Max(0f, delay);
		}

		// One-shots overlap the source's own clip; nothing to track.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

		public void Stop()
		{
			_playing = false;
			_paused = false;
		}

		public void Pause()
		{
			if (_playing && !_paused)
			{
				_paused = true;
				_pausedAt = Time.time;
			}
		}

		public void UnPause()
		{
			if (_playing && _paused)
			{
				_startTime += Time.time - _pausedAt;
				_paused = false;
			}
		}

		private void OnEnable()
		{
			if (playOnAwake && _clip != null)
				Play();
		}

		private void OnDisable()
		{
			Stop();
		}
	}
}
