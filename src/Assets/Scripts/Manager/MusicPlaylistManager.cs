using System;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
	/// <summary>
	/// Loads a ScenePlaylist's resource ids into clips, wraps them in a playlist and plays it on
	/// the app's music channel, stopping any playing playlist first. Four named playlists are built
	/// lazily from assets and cached, so StartPlaylist can compare by reference and skip restarting
	/// the current one.
	/// </summary>
	public static class MusicPlaylistManager
	{
		private static ScenePlaylist _curenttMusicPlaylist;
		private static ScenePlaylist _lessonSelectorPlaylist;
		private static ScenePlaylist _mainMenuMapFunPlaylist;
		private static ScenePlaylist _pandaPlaylist;
		private static ScenePlaylist _birthdayPlaylist;

		/// <summary>
		/// With no music AudioSource, the getter returns 0 and the setter does nothing.
		/// </summary>
		public static float Volume
		{
			get { return UnitySingleton<App>.Instance.AudioManager.MusicChannel.Source != null ? UnitySingleton<App>.Instance.AudioManager.MusicChannel.Source.volume : 0.0f; }
			set
			{
				if (UnitySingleton<App>.Instance.AudioManager.MusicChannel.Source != null)
				{
					UnitySingleton<App>.Instance.AudioManager.MusicChannel.Source.volume = value;
				}
			}
		}

		public static void StartPlaylist(ScenePlaylist playlist)
		{
			// The check is by reference, so passing a cached instance from the properties below
			// while it is current does nothing.
			if ((UnitySingleton<App>.Instance.AudioManager.MusicChannel.Source != null) &&
				(_curenttMusicPlaylist != playlist))
			{
				var playlistAudio = new List<AudioClip>();

				foreach (var audioId in playlist.Audio)
				{
					// Each id is a Resources path; a missing or non-clip asset adds null through
					// the as cast.
					playlistAudio.Add(Resources.Load(audioId) as AudioClip);
				}

				var pl = Core.Audio.PlayList.PlayListInstance(playlistAudio, true, true);

				// With a playlist already playing, the new one starts inside the Stop callback, so
				// the old one stops first. The current reference is updated immediately, before
				// that callback runs.
				if (_curenttMusicPlaylist != null)
				{
					UnitySingleton<App>.Instance.AudioManager.MusicChannel.Stop(true, () =>
					{
						UnitySingleton<App>.Instance.AudioManager.MusicChannel.Play(pl);
					});
				}
				else
				{
					UnitySingleton<App>.Instance.AudioManager.MusicChannel.Play(pl);
				}

				_curenttMusicPlaylist = playlist;
			}
		}

		public static void StopPlaylist(System.Action onFinish = null)
		{
			UnitySingleton<App>.Instance.AudioManager.MusicChannel.Stop(true, onFinish);
			// Clearing the reference lets the same playlist start again later.
			_curenttMusicPlaylist = null;
		}

		/// <summary>
		/// Each property builds a runtime ScenePlaylist once and caches it, giving StartPlaylist a
		/// stable reference. The instance shares the asset's Audio list rather than copying it.
		/// </summary>
		public static ScenePlaylist LessonSelectorPlaylist {
			get
			{
				if (_lessonSelectorPlaylist == null)
				{
					_lessonSelectorPlaylist = ScriptableObject.CreateInstance<ScenePlaylist>();
					_lessonSelectorPlaylist.Init(
						Resources.Load<ScenePlaylist>("Playlists/LessonSelectorAndFanSelector").Audio);
				}

				return _lessonSelectorPlaylist;
			}
		}

		public static ScenePlaylist MainMenuMapFunPlaylist {
			get
			{
				if (_mainMenuMapFunPlaylist == null)
				{
					_mainMenuMapFunPlaylist = ScriptableObject.CreateInstance<ScenePlaylist>();
					_mainMenuMapFunPlaylist.Init(Resources.Load<ScenePlaylist>("Playlists/MainMenuAndMap").Audio);
				}

				return _mainMenuMapFunPlaylist;
			}
		}

		public static ScenePlaylist PandaPlaylist {
			get
			{
				if (_pandaPlaylist == null)
				{
					_pandaPlaylist = ScriptableObject.CreateInstance<ScenePlaylist>();
					_pandaPlaylist.Init(Resources.Load<ScenePlaylist>("Playlists/Panda").Audio);
				}

				return _pandaPlaylist;
			}
		}

		public static ScenePlaylist BirthdayPlaylist {
			get
			{
				if (_birthdayPlaylist == null)
				{
					_birthdayPlaylist = ScriptableObject.CreateInstance<ScenePlaylist>();
					_birthdayPlaylist.Init(Resources.Load<ScenePlaylist>("Playlists/Birthday").Audio);
				}

				return _birthdayPlaylist;
			}
		}
	}

	public class ScenePlaylist : ScriptableObject
	{
		public List<string> Audio;

		public void Init(List<string> audio)
		{
			// Stores the given list reference, not a copy.
			Audio = audio;
		}
	}
}
