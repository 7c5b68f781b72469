// E1-E5, E10, F1: a tap-and-listen lesson opened from lesson select, run to its result, through the program's own scenes against the server stand-in.
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LessonTests
{
	private static LessonTapListen OpenTapListenLesson(GameFixture game)
	{
		AppSettings.Instance.SPID = "1001";
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 6");
		NavigationService.Navigate("lesson_select_scene", new LessonSelectScene.LessonSelectSceneContext { TopicId = "2001" });
		game.Do("wait 4");
		game.Do("tap lesson_1");
		game.Do("wait 6");
		Assert.IsType<LessonScene>(Dramevio.Core.Scene.Instance);
		Time.timeScale = 4f;
		return Object.FindObjectOfType<LessonTapListen>();
	}

	// F1/E1/E5: each tapped word scores; the tablet ends the lesson, the result reaches the server and lesson select shows it passed.
	[Fact]
	public void TappedWordsScoreAndThePassedResultReturnsToLessonSelect()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTapListen lesson = OpenTapListenLesson(game);
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("tap " + word);
				game.Do("wait 3");
			}
			Assert.True(lesson.GetPreparedResult().Passed);
			game.Do("wait 8");

			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
			Assert.True(App.Instance.MapModel.GetLesson("30014").isPassed);
		}
	}

	// E10: the first play waits for the tutorial's word; after a restart any word may be tapped first.
	[Fact]
	public void TutorialHoldsOtherWordsOnTheFirstPlayOnly()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTapListen lesson = OpenTapListenLesson(game);
			game.Do("tap dog");
			game.Do("wait 2");
			Assert.False(lesson.GetSuccessOnWord("40002"));
			game.Do("tap cat");
			game.Do("wait 3");
			Assert.True(lesson.GetSuccessOnWord("40001"));

			game.Do("click Restart");
			game.Do("wait 2");
			Assert.False(lesson.GetSuccessOnWord("40001"));
			game.Do("tap dog");
			game.Do("wait 2");
			Assert.True(lesson.GetSuccessOnWord("40002"));
		}
	}

	// E1/E4: back leaves the lesson unpassed and nothing is posted.
	[Fact]
	public void BackLeavesTheLessonUnpassed()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenTapListenLesson(game);
			game.Do("tap cat");
			game.Do("wait 2");
			game.Do("click Back");
			game.Do("wait 4");

			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
			Assert.False(App.Instance.MapModel.GetLesson("30014").isPassed);
		}
	}
}
