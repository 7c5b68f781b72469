// F8-F10: the panda lessons opened as lesson select opens them; foods handed to the panda (Player's "drag" of a food in a hand).
using Dramevio.PreSchool;
using UnityEngine.SceneManagement;
using Xunit;

public class PandaLessonsTests
{
	static void Feed(GameFixture game, string food)
	{
		game.Do("drag " + food + "(Clone) Panda");
		game.Do("wait 6");
	}

	// F8: each food eaten is done; after the last the lesson closes back to lesson select.
	[Fact]
	public void FeedingEndsWhenEveryFoodIsEaten()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonFeeding lesson = LessonTypesTests.Open<LessonFeeding>(game, "30024");
			game.Do("wait 2");
			Feed(game, "apple");
			Assert.True(lesson.GetSuccessOnWord("40008"));
			Feed(game, "banana");
			Feed(game, "orange");
			game.Do("wait 10");
			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
		}
	}

	// F9: each food eaten is named and credited.
	[Fact]
	public void PandaTapListenCreditsEachEatenFood()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTypesTests.Open<LessonFeedingListen>(game, "30025");
			game.Do("wait 2");
			foreach (string food in new[] { "apple", "banana", "orange" })
				Feed(game, food);
			Assert.True(LessonTypesTests.PassedOnServer(game, "30025"));
		}
	}

	// F10: another food than the named one fails the word; the named foods pass the lesson.
	[Fact]
	public void PandaShowMeCountsOnlyTheNamedFood()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonFeedingShow lesson = LessonTypesTests.Open<LessonFeedingShow>(game, "30026");
			game.Do("wait 3");
			string asked = LessonTypesTests.Asked(game);
			Feed(game, asked == "apple" ? "banana" : "apple");
			Assert.False(lesson.GetSuccessOnWord(asked == "apple" ? "40008" : asked == "banana" ? "40009" : "40010"));
			for (int i = 0; i < 3; i++)
				Feed(game, LessonTypesTests.Asked(game));
			Assert.True(LessonTypesTests.PassedOnServer(game, "30026"));
		}
	}

	// F11: an eaten food's word is said in the zoomer at the fox's repeat bubble; a silent answer fails it, spoken words pass.
	[Fact]
	public void PandaSpeakScoresSpeech()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonFeedingRepeat lesson = LessonTypesTests.Open<LessonFeedingRepeat>(game, "30010", "2003");
			game.Do("wait 2");
			Feed(game, "apple");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40008"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			foreach (string food in new[] { "apple", "banana", "orange" })
			{
				Feed(game, food);
				game.Do("wait 10");
			}
			Assert.True(LessonTypesTests.PassedOnServer(game, "30010"));
		}
	}
}
