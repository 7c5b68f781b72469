// E1, E14: lessons as a user reaches them, from the main menu or as a signed-in user, to their result on the server.
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.BestResults;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LessonFlowTests
{
	// E1: menu → map → topic → lesson icon; the passed lesson's result is booked for the unsigned user "0" and lesson select comes back.
	[Fact]
	public void LessonFromTheMainMenuIsBookedAndReturnsToLessonSelect()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			foreach (string step in new[] { "click _playButton", "wait 5", "tap package_101", "wait 3", "tap topic_container_1", "wait 5", "tap lesson_1", "wait 8" })
				game.Do(step);
			GameFixture.SpeedUp(4f);
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("tap " + word);
				game.Do("wait 3");
			}
			game.Do("wait 6");

			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
			Assert.Contains("30014", AccountFlow.ServerState()["Results"].ToJsonString());
		}
	}

	// E14: a signed-in user's spoken lesson ends on the win screen with the average score; closing it returns to lesson select.
	[Fact]
	public void SpokenLessonEndsOnTheWinScreen()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			NavigationService.Navigate("lesson_select_scene", new LessonSelectScene.LessonSelectSceneContext { TopicId = "2001" });
			game.Do("wait 4");
			NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = "30002", TopicId = "2001" });
			game.Do("wait 6");
			GameFixture.SpeedUp(4f);
			string voice = SpeechRecognitionTests.Voice(game);
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("say " + voice);
				game.Do("tap " + word);
				game.Do("wait 8");
			}
			game.Do("wait 8");
			Time.timeScale = 1f;

			Assert.IsType<WinScreen>(App.Instance.WindowManager.LastWindowInStack);
			Assert.EndsWith(" 100", UnityEngine.StandIn.Host.FindAnyByName("WinScreen/_averageScore").GetComponent<Text>().text);
			game.Do("click WinScreen/_closeButton");
			game.Do("wait 4");
			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
		}
	}
}
