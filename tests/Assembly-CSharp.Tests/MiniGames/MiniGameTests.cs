// F19-F24: the mini-games opened as lesson select opens them (topic loaded, then "lesson_scene") and played to their end.
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using Xunit;

public class MiniGameTests
{
	private static T OpenLesson<T>(GameFixture game, string lessonId, string topicId = "2002") where T : BaseLesson
	{
		AppSettings.Instance.SPID = "1001";
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 6");
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { new TopicReceiver(new List<string> { topicId }) }, DataLoadingType.Default));
		game.Do("wait 2");
		NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = lessonId, TopicId = topicId });
		game.Do("wait 8");
		Time.timeScale = 4f;
		return Object.FindObjectOfType<T>();
	}

	// F19: each spin lands on an unplayed word and credits it; three spins pass the lesson.
	[Fact]
	public void WheelSpinsCreditEachWord()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonWheelOfFortune lesson = OpenLesson<LessonWheelOfFortune>(game, "30037");
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap spin_button");
				game.Do("wait 5");
			}
			LessonResult result = lesson.GetPreparedResult();
			Assert.True(result.Passed);
			Assert.Equal(100, result.Score);
		}
	}
}
