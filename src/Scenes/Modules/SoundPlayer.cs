/*
 * Plays sounds on the app's sound channel pool, either from a given clip or from a path loaded
 * under "Sounds/" in Resources. The path overload returns the loaded clip, so a caller can later
 * pass it to StopSound.
 */
using System;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class SoundPlayer
	{
		public enum AudioType
		{
			DOWNLOADED_OBJECT_SOUND,
			DOWNLOADED_OBJECT_FOX_PHRASE,
			RESOURCES_SOUND
		}

		public void PlaySound(AudioClip clip, bool loop = false, Action callback = null)
		{
			if (clip != null)
			{
				UnitySingleton<App>.Instance.AudioManager.SoundChannelPool.Play(clip, loop, callback);
			}
			else
			{
				Debug.LogError(nameof(PlaySound) + " with null argument");
			}
		}

		/// <summary>
		/// Returns null and plays nothing when the clip cannot be loaded.
		/// </summary>
		public AudioClip PlaySound(string soundpath, bool loop = false, Action callback = null)
		{
			AudioClip clip = LoadSound(soundpath);

			if (clip != null)
			{
				UnitySingleton<App>.Instance.AudioManager.SoundChannelPool.Play(clip, loop, callback);
			}

			return clip;
		}
		
		public void StopSound(AudioClip clip)
		{
			if (clip != null)
			{
				UnitySingleton<App>.Instance.AudioManager.SoundChannelPool.Stop(clip); 
			}
		}

		private AudioClip LoadSound(string relativePath)
		{
			// The as cast also yields null when the asset exists but is not an AudioClip, and
			// either case is logged as an error.
			var soundClip = Resources.Load("Sounds/" + relativePath ) as AudioClip;
			if (!soundClip)
			{
				Debug.LogErrorFormat("Sound '{0}' not founded", relativePath);
			}

			return soundClip;
		}
	}
}
