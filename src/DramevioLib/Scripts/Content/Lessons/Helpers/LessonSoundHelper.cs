/*
 * Plays or waits on lesson object reactions: the success sound comes from the object's own
 * resource, the failure sound from one of two shared clips.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public static class LessonSoundHelper
	{
		public static void PlayObjectSuccessSound(InteractiveObject obj)
		{
			UnitySingleton<App>.Instance.SoundPlayer.PlaySound( UnitySingleton<Common.Resources.ResourceManager>.Instance.GetResourceValue<AudioClip>( obj.WordSuccessSound ) );
		}

		public static IEnumerator WaitObjectSuccessSound(InteractiveObject obj)
		{
			yield return new WaitForAudio(obj.WordSuccessSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_SOUND);
		}

		public static void PlayObjectFailSound()
		{
			// Random.Range(1, 3) excludes 3, giving 1 or 2; each call picks on its own, so the
			// wait method may pick a different clip than an earlier play.
			UnitySingleton<App>.Instance.SoundPlayer.PlaySound(string.Format("sfx/object_universal_lose_{0}", Random.Range(1, 3)));
		}

		public static IEnumerator WaitObjectFailSound()
		{
			yield return new WaitForAudio(string.Format("sfx/object_universal_lose_{0}", Random.Range(1, 3)), SoundPlayer.AudioType.RESOURCES_SOUND);
		}
	}
}
