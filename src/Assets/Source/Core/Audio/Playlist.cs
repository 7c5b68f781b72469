/*
 * A serializable list of clips that hands out one clip per read of GetNextClip, either in order or
 * at random. Played clips are tracked by name so that none repeats within a pass. After a full
 * pass the history is cleared. A looped playlist then starts over; otherwise that read returns
 * null.
 */
using UnityEngine;

namespace Dramevio.Core.Audio {
	public class PlayList : ScriptableObject {
		[SerializeField] private System.Collections.Generic.List<AudioClip> _clips;
		[SerializeField] private bool _randomised;
		[SerializeField] private bool _looped;
		private string _currentClipName;

		private System.Collections.Generic.List<string> _playedClipsNames = new System.Collections.Generic.List<string>();

		public bool Randomised {
			get {
				return _randomised;
			}
		}

		public bool Looped {
			get {
				return _looped;
			}
		}

		public AudioClip GetNextClip {
			get {
				// A single-clip list returns that clip on every read, ignoring looping and
				// history.
				if (_clips.Count == 1) {
					return _clips[0];
				}
				// The previous clip is recorded as played only on the following read.
				if (_currentClipName != null) {
					_playedClipsNames.Add(_currentClipName);
				}
				// For example, with three clips, reads one to three yield clips. The fourth read
				// finds three names recorded, clears them, and returns null unless looped.
				if (_clips.Count == _playedClipsNames.Count) {
					_playedClipsNames.Clear();
					if (!_looped) {
						Debug.Log("Playlist finished");
						return null;
					}
				}
				AudioClip nextClip = null;
				if (_randomised) {
					do {
						// Draws repeatedly until it finds a clip that is neither the current one
						// nor already played this pass.
						nextClip = _clips[Random.Range(0, _clips.Count)];
					} while (nextClip.name == _currentClipName || _playedClipsNames.Contains(nextClip.name));
				}
				else {
					// The count of played names doubles as the index, so clips come out in list
					// order.
					nextClip = _clips[_playedClipsNames.Count];
				}
				_currentClipName = nextClip.name;
				return nextClip;
			}
		}

		public static PlayList PlayListInstance(System.Collections.Generic.List<AudioClip> clips, bool random = true, bool looped = true) {
			PlayList newPlayList = CreateInstance<PlayList>();
			newPlayList.Init(clips, random, looped);
			return newPlayList;
		}

		/// <summary>
		/// Init replaces the clips and flags but keeps the existing play history and current clip
		/// name.
		/// </summary>
		public void Init(System.Collections.Generic.List<AudioClip> clips, bool random = true, bool looped = true) {
			_clips = clips;
			_randomised = random;
			_looped = looped;
		}
	}
}
