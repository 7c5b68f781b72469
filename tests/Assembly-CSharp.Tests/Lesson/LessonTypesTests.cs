// F2-F7: lessons of each type opened as lesson select opens them (topic loaded, then "lesson_scene"), played on input to their
// end after one wrong answer; the server's learning progress then holds the lesson as passed.
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LessonTypesTests
{
	// Opens the lesson as lesson select does (its topic loaded, then "lesson_scene"), for the SPID's demo user unless signedIn is false.
	internal static T Open<T>(GameFixture game, string lessonId, string topicId = "2001", bool signedIn = true) where T : BaseLesson
	{
		AppSettings.Instance.SPID = "1001";
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 6");
		if (signedIn)
			AppSettings.Instance.AuthSettings.UserID = UnitySingleton<App>.Instance.SpidInfo.demoUser.userId;
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { new TopicReceiver(new List<string> { topicId }) }, DataLoadingType.Default));
		game.Do("wait 2");
		NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = lessonId, TopicId = topicId });
		game.Do("wait 8");
		GameFixture.SpeedUp(4f);
		return Object.FindObjectOfType<T>();
	}

	internal static bool PassedOnServer(GameFixture game, string lessonId)
	{
		game.Do("wait 4");
		Assert.True(LessonSelectTests.Receive(new LearningProgressReceiver()));
		return App.Instance.MapModel.GetLesson(lessonId).isPassed;
	}

	// The word in the fox's balloon, once it shows.
	internal static string Asked(GameFixture game)
	{
		GameObject bubble;
		for (int i = 0; (bubble = Host.FindAnyByName("UBubble(Clone)")) == null && i < 50; i++)
			game.Do("wait 0.2");
		return bubble.GetComponentInChildren<Text>().text;
	}

	// F2 (animated version): a silent answer is a failed attempt; spoken words pass the lesson.
	[Fact]
	public void TapRepeatScoresSpeechAndPasses()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonAnimatedTapRepeat lesson = Open<LessonAnimatedTapRepeat>(game, "30016");
			game.Do("tap cat");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40001"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("tap " + word);
				game.Do("wait 10");
			}
			Assert.True(PassedOnServer(game, "30016"));
		}
	}

	// F3: a tap on another word than the fox asks for fails it; the asked ones pass, the failed word with fewer points.
	[Fact]
	public void ShowMeCountsOnlyTheAskedWord()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonShowMe lesson = Open<LessonShowMe>(game, "30017");
			game.Do("wait 3");
			string asked = Asked(game);
			game.Do("tap " + (asked == "cat" ? "dog" : "cat"));
			game.Do("wait 4");
			Assert.False(lesson.GetSuccessOnWord(asked == "cat" ? "40001" : asked == "dog" ? "40002" : "40003"));
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap " + Asked(game));
				game.Do("wait 4");
			}
			LessonResult result = lesson.GetPreparedResult();
			Assert.True(result.Passed && result.Score < 100, "score " + result.Score);
			Assert.True(PassedOnServer(game, "30017"));
		}
	}

	// F3 (animated version): each asked object plays its timeline and the lesson passes.
	[Fact]
	public void AnimatedShowMePasses()
	{
		using (GameFixture game = new GameFixture())
		{
			Open<Dramevio.PreSchool.LessonAnimatedShowMe>(game, "30018");
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap " + Asked(game));
				game.Do("wait 4");
			}
			Assert.True(PassedOnServer(game, "30018"));
		}
	}

	// F3 (global animated version, the asset set's own scene "502_word_listen_click"): a tap on another word fails the asked
	// one; the asked ones pass.
	[Fact]
	public void AssetSetShowMeCountsOnlyTheAskedWord()
	{
		using (GameFixture game = new GameFixture())
		{
			global::LessonAnimatedShowMe lesson = Open<global::LessonAnimatedShowMe>(game, "30053");
			string asked = Asked(game);
			game.Do("tap " + (asked == "cat" ? "dog" : "cat"));
			game.Do("wait 4");
			Assert.False(lesson.GetSuccessOnWord("4000" + (System.Array.IndexOf(new[] { "cat", "dog", "fish", "bird" }, asked) + 1)));
			for (int i = 0; i < 4; i++)
			{
				game.Do("tap " + Asked(game));
				game.Do("wait 4");
			}
			Assert.True(PassedOnServer(game, "30053"));
		}
	}

	// F4: after play, every word is heard with its subtitle and credited.
	[Fact]
	public void ListeningCreditsEveryWord()
	{
		using (GameFixture game = new GameFixture())
		{
			Open<LessonListeningNew>(game, "30019");
			game.Do("click PlayButton");
			game.Do("wait 25");
			Assert.True(PassedOnServer(game, "30019"));
		}
	}

	// F5: a tool dropped on another word's zone solves nothing; each on its own zone passes the lesson.
	[Fact]
	public void DragToZoneSolvesOnlyItsOwnZone()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonDragDrop lesson = Open<LessonDragDrop>(game, "30020");
			game.Do("drag tool_cat dog");
			game.Do("wait 2");
			Assert.False(lesson.GetSuccessOnWord("40001") || lesson.GetSuccessOnWord("40002"));
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("drag tool_" + word + " " + word);
				game.Do("wait 5");
			}
			Assert.True(PassedOnServer(game, "30020"));
		}
	}

	// F5 (repeat version): a dropped tool's word is said in the zoomer at the fox's repeat bubble; a silent answer is asked
	// again, spoken words pass the lesson.
	[Fact]
	public void DragRepeatScoresSpeech()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonDragDrop lesson = Open<LessonDragDrop>(game, "30003");
			game.Do("drag tool_cat cat");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40001"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			game.Do("wait 10");
			foreach (string word in new[] { "dog", "fish", "bird" })
			{
				game.Do("drag tool_" + word + " " + word);
				game.Do("wait 10");
			}
			Assert.True(PassedOnServer(game, "30003"));
		}
	}

	// F6: the dialogue's lines are spoken in turn in its bubble; a silent line is asked again.
	[Fact]
	public void DialogueLinesAreSpokenInTurn()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonObjectDialog lesson = Open<LessonObjectDialog>(game, "30022");
			game.Do("tap Dialogue");
			game.Do("wait 3");
			game.Do("click MicButton");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40001"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			for (int i = 0; i < 3; i++)
			{
				game.Do("click MicButton");
				game.Do("wait 10");
			}
			Assert.True(PassedOnServer(game, "30022"));
		}
	}

	// F6 (situation version, B): only the second actor's line is spoken and scored; the first actor's lines are heard.
	[Fact]
	public void DialogueBScoresTheSecondActorOnly()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonSituationDialogue lesson = Open<LessonSituationDialogue>(game, "30021");
			game.Do("tap Actor1");
			game.Do("wait 4");
			Assert.True(lesson.GetSuccessOnWord("40001"));
			game.Do("click MicButton");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40002"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			game.Do("click MicButton");
			game.Do("wait 10");
			Assert.True(PassedOnServer(game, "30021"));
		}
	}

	// F7: a silent card is lost and shown again; said cards are won.
	[Fact]
	public void FlashCardsAreWonBySpeaking()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonFlashCards lesson = Open<LessonFlashCards>(game, "30001");
			game.Do("wait 2");
			game.Do("tap Say");
			game.Do("wait 10");
			Assert.False(lesson.GetSuccessOnWord("40001"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap Say");
				game.Do("wait 10");
			}
			Assert.True(PassedOnServer(game, "30001"));
		}
	}
}
