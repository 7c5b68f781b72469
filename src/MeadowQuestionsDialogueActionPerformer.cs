/*
 * Plays the sparkle sound through the App singleton, then shows the target's sparkle effect.
 */
using UnityEngine;

public class MeadowQuestionsDialogueActionPerformer : MonoBehaviour
{
	public void PointAt(Dramevio.PreSchool.ObjectEffectController target)
	{
		UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/sparkle");
		target.ShowSparkle();
	}
}
