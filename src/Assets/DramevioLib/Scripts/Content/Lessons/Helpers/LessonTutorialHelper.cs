/*
 * Wraps each tutorial step in a null and IsValid check, so lessons can call them whether or not a
 * tutorial is registered; the coroutine versions yield nothing when the check fails.
 */
using System.Collections;

namespace Dramevio.PreSchool
{
	public static class LessonTutorialHelper
	{
		public static IEnumerator TryPrepareTutorial(LessonTutorialBase tutorial)
		{
			if (TutorialExistsAndValid(tutorial))
			{
				yield return tutorial.PrepareTutorial();
			}
		}

		public static IEnumerator TryExecuteTutorial(LessonTutorialBase tutorial)
		{
			if (TutorialExistsAndValid(tutorial))
			{
				yield return tutorial.ExecuteTutorial();
			}
		}

		public static void TryFinishTutorial(LessonTutorialBase tutorial)
		{
			if (TutorialExistsAndValid(tutorial))
			{
				tutorial.FinishTutorial();
			}
		}

		public static IEnumerator TryBeforeExecuteTutorialObject(LessonTutorialBase tutorial)
		{
			if (TutorialExistsAndValid(tutorial))
			{
				yield return tutorial.BeforeExecuteObject();
			}
		}

		public static IEnumerator TryBeforeTutorialObjectReward(LessonTutorialBase tutorial)
		{
			if (TutorialExistsAndValid(tutorial))
			{
				yield return tutorial.BeforeObjectReward();
			}
		}

		/// <summary>
		/// Checks only for null, not IsValid, so elements are cleared even for an invalid tutorial.
		/// </summary>
		public static void TryClearTutorialElements(LessonTutorialBase tutorial)
		{
			if (tutorial != null)
			{
				tutorial.ClearTutorialElements();
			}
		}

		public static bool TutorialExistsAndValid(LessonTutorialBase tutorial)
		{
			return tutorial != null && tutorial.IsValid();
		}
	}
}
