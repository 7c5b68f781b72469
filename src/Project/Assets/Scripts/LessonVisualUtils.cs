/*
 * Static helpers for lesson visuals. They spawn particles at an object's bounds centre, start and
 * stop an animation group while tolerating null, and emit points toward the tablet with their
 * sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public static class LessonVisualUtils
	{	
		public static void SpawnParticlesAtBoundsCenter(InteractiveObject obj, string particleName)
		{
			var worldPos = obj.EffectController.TotalBounds.center;
			App.Instance.ParticlesManager.SpawnParticles(particleName, worldPos, default(Vector3));
		}

		public static void StartAnimationGroup(AnimationGroupController animationGroup, IEnumerable<InteractiveObject> objects)
		{
			if (animationGroup != null)
			{
				animationGroup.StartAnimateGroup(objects);
			}
		}

		public static void StopAnimationGroup(AnimationGroupController animationGroup)
		{
			if (animationGroup != null)
			{
				animationGroup.StopAll();
			}
		}
		
		public static IEnumerator CreateResultAnimation(int n, Vector3 worldPos, int points, int doNotAddToProgress = 0, bool tagPosition = true, bool useSoundOnStar = false)
		{
			Tablet tablet = LocalUIObjects.Instance.Tablet;
			RectTransform tabletCanvas = tablet.GetComponent<RectTransform>();
			// Without tagPosition, the world position's x and y are used directly as tablet-local
			// coordinates. With it, the point goes to screen through the main camera, then into
			// the tablet rect through the UI camera.
			Vector2 localPos = worldPos;

			if (tagPosition)
			{
				var screenPos = Camera.main.WorldToScreenPoint(worldPos);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(tabletCanvas, screenPos, LocalUIObjects.Instance.UICamera, out localPos);
				tablet.SpawnParticles(localPos, points);
			}
			else
			{
				tablet.SpawnParticles(localPos, points, true);
			}	
			
			App.Instance.SoundPlayer.PlaySound("sfx/tablet_points_emit_to_progress_bar");
			// The star sound plays only when requested and at least one star was earned; the
			// coroutine ends on its first step.
			if (useSoundOnStar && n > 0)
				App.Instance.SoundPlayer.PlaySound("sfx/tablet_crayon_makes_star");
			yield break;
		}
	}

}
