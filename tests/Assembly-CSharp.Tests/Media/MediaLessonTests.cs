// F25-F28: the dance, cartoon, song and AR lessons, opened as lesson select opens them (topic loaded, then "lesson_scene"), played to their end.
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MediaLessonTests
{
	internal static void OpenLesson(GameFixture game, string lessonId, string topicId = "2004")
	{
		FunSelectionTests.SignIn(game);
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { new TopicReceiver(new List<string> { topicId }) }, DataLoadingType.Default));
		game.Do("wait 2");
		NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = lessonId, TopicId = topicId });
	}

	internal static void WaitForLessonSelect(GameFixture game, int seconds)
	{
		for (int i = 0; i < seconds * 2 && SceneManager.GetActiveScene().name != "lesson_select_scene"; i++)
			game.Do("wait 0.5");
		Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
		game.Do("wait 3");
	}

	// F25: the coin is tapped in each round; after the 15th and the final tap the lesson passes with all its words.
	[Fact]
	public void DanceIsPlayedThroughItsCoinTaps()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenLesson(game, "30013");
			game.Do("wait 4");
			Time.timeScale = 2.5f;
			for (int i = 0; i < 800 && SceneManager.GetActiveScene().name == "lesson_scene"; i++)
			{
				game.Do("tap Coin");
				game.Do("tap FinalFade");
				game.Do("wait 0.2");
			}
			WaitForLessonSelect(game, 10);
			Assert.True(App.Instance.MapModel.GetLesson("30013").isPassed);
		}
	}

	// F26: the cartoon and the song play their server video with its subtitles, then credit every word.
	[Theory]
	[InlineData("30012", "and a dog")]
	[InlineData("30011", "and bananas")]
	public void VideoLessonPlaysWithSubtitlesAndPasses(string lessonId, string line)
	{
		using (GameFixture game = new GameFixture())
		{
			OpenLesson(game, lessonId);
			bool shown = false;
			for (int i = 0; i < 80 && SceneManager.GetActiveScene().name != "lesson_select_scene"; i++)
			{
				game.Do("wait 0.1");
				GameObject subtitles = GameObject.Find("Subtitles");
				shown |= subtitles != null && System.Text.RegularExpressions.Regex.Replace(subtitles.GetComponent<UnityEngine.UI.Text>().text, "<[^>]*>", "") == line;
			}
			WaitForLessonSelect(game, 10);
			Assert.True(shown);
			Assert.True(App.Instance.MapModel.GetLesson(lessonId).isPassed);
		}
	}

	// F27 with AR: nothing dances until the ground is tapped; the animal is placed there and dances to the lesson's end.
	[Fact]
	public void ArDanceStartsOnAGroundTap()
	{
		using (GameFixture game = new GameFixture())
		{
			AppSettings.Instance.AR.Supported = true;
			OpenLesson(game, "30050", "2002");
			game.Do("wait 4");
			Transform animal = InteractiveObjectsList.Instance.transform;
			Assert.False(animal.gameObject.activeSelf);
			game.Do("tap PlaneFinder");
			Assert.True(animal.gameObject.activeSelf);
			Assert.Equal(GameObject.Find("GroundPlaneStage").transform, animal.parent);
			Time.timeScale = 2.5f;
			WaitForLessonSelect(game, 80);
			AppSettings.Instance.AR.Supported = false;
			Assert.True(App.Instance.MapModel.GetLesson("30050").isPassed);
		}
	}

	// F28 without AR: the fox sits on its background; an emotion button plays that word with its subtitle; back ends it as won.
	[Fact]
	public void EmotionButtonShowsItsWordAndBackWins()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenLesson(game, "30051", "2002");
			game.Do("wait 4");
			game.Do("click sad");
			bool shown = false;
			for (int i = 0; i < 30 && !shown; i++)
			{
				game.Do("wait 0.02");
				GameObject subtitles = GameObject.Find("Subtitles");
				shown = subtitles != null && System.Text.RegularExpressions.Regex.Replace(subtitles.GetComponent<UnityEngine.UI.Text>().text, "<[^>]*>", "") == "I am sad.";
			}
			Assert.True(shown);
			game.Do("click Back");
			WaitForLessonSelect(game, 10);
			Assert.True(App.Instance.MapModel.GetLesson("30051").isPassed);
		}
	}
}
