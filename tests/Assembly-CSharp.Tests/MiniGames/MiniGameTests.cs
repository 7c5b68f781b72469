// F12-F18: the mini-games opened as lesson select opens them (topic loaded, then "lesson_scene"), played to their end.
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MiniGameTests
{
	// The lesson closes passed and its result reaches the server.
	private static void AssertPassedOnServer(GameFixture game, BaseLesson lesson, string lessonId)
	{
		Assert.True(lesson.IsComplete());
		Assert.True(lesson.GetPreparedResult().Passed);
		game.Do("wait 6");
		Assert.Contains(lessonId, AccountFlow.ServerState()["Results"].ToJsonString());
	}

	// F18: a tap on a shut hole fails; each tapped smile shows a word, scored.
	[Fact]
	public void WhackAMole()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonWhackAMole lesson = LessonTypesTests.Open<LessonWhackAMole>(game, "30035", "2005", false);
			game.Do("tap Hole1");
			for (int i = 0; i < 200 && !lesson.IsComplete(); i++)
			{
				GameObject smile = Host.FindAnyByName("Smile(Clone)");
				if (smile != null) game.Do("tap " + smile.transform.parent.name);
				game.Do("wait 0.2");
			}
			AssertPassedOnServer(game, lesson, "30035");
		}
	}

	// F15: three words on the table; a shown card tapped again is passive; each card shows its word.
	[Fact]
	public void LuckyDip()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonLuckyDip lesson = LessonTypesTests.Open<LessonLuckyDip>(game, "30031", "2001", false);
			game.Do("tap Card_1");
			game.Do("wait 4");
			Assert.Single(lesson.DoneObjects);
			game.Do("tap Card_1");
			game.Do("wait 1");
			Assert.Single(lesson.DoneObjects);
			game.Do("tap Card_2");
			game.Do("wait 4");
			game.Do("tap Card_3");
			game.Do("wait 4");
			AssertPassedOnServer(game, lesson, "30031");
		}
	}

	// F13: a letter dropped on its slot fills it and credits a word; one dropped on a filled slot fails and the letters are dealt again.
	[Fact]
	public void FillWord()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonFillWord lesson = LessonTypesTests.Open<LessonFillWord>(game, "30029", "2001", false);
			DragLetter(game, "slot_c(Clone)");
			Assert.Single(lesson.DoneObjects);
			DragLetter(game, "slot_c(Clone)");
			Assert.Single(lesson.DoneObjects);
			DragLetter(game, "slot_a(Clone)");
			DragLetter(game, "slot_t(Clone)");
			AssertPassedOnServer(game, lesson, "30029");
		}
	}

	private static void DragLetter(GameFixture game, string slot)
	{
		Transform place = GameObject.Find("FillWord/Bottom/0").transform;
		Transform letter = place.GetChild(place.childCount - 1);
		letter.name = "pick";
		game.Do("drag pick " + slot);
		game.Do("wait 2");
		letter.name = "picked";
	}

	// F14: an easy lesson deals 3 letters; a wrong letter on "?" fails the round, the missing one wins it.
	[Fact]
	public void ABC()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonABC lesson = LessonTypesTests.Open<LessonABC>(game, "30030", "2001", false);
			Assert.Equal(3, GameObject.Find("ABC/Bottom").transform.childCount);
			game.Do("wait 6");
			DropLetter(game, false);
			Assert.Empty(lesson.DoneObjects);
			for (int i = 1; i <= 3; i++)
			{
				DropLetter(game, true);
				Assert.Equal(i, System.Linq.Enumerable.Count(lesson.DoneObjects));
			}
			AssertPassedOnServer(game, lesson, "30030");
		}
	}

	private static void DropLetter(GameFixture game, bool right)
	{
		string word = GameObject.Find("ABC/Center").transform.GetChild(0).name.Replace("(Clone)", "");
		foreach (Dramevio.PreSchool.ABCGameLetter letter in GameObject.Find("ABC/Bottom").GetComponentsInChildren<Dramevio.PreSchool.ABCGameLetter>())
			if (word.Contains(letter.CharSymbol) == right)
			{
				game.Do("drag " + letter.name + " question(Clone)");
				game.Do("wait 8");
				return;
			}
	}

	// F17: a wrong snail sent through the door fails (the others laugh); the snail of the word in the balloon scores.
	[Fact]
	public void Snails()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonSnails lesson = LessonTypesTests.Open<LessonSnails>(game, "30007", "2005", false);
			SendSnail(game, false);
			Assert.Empty(lesson.DoneObjects);
			for (int i = 1; i <= 3; i++)
			{
				SendSnail(game, true);
				Assert.Equal(i, System.Linq.Enumerable.Count(lesson.DoneObjects));
			}
			AssertPassedOnServer(game, lesson, "30007");
		}
	}

	private static void SendSnail(GameFixture game, bool right)
	{
		string word = GameObject.Find("BigSnail/Balloon").transform.GetChild(0).name.Replace("(Clone)", "");
		foreach (SmallSnail snail in Object.FindObjectsOfType<SmallSnail>())
			if ((snail.AttachedWord.Title == word) == right)
			{
				snail.name = "picked";
				game.Do("tap picked");
				game.Do("wait 2");
				game.Do("tap Door");
				game.Do("wait 8");
				snail.name = "sent";
				return;
			}
	}

	// F12 (4 words, the fewest it plays): a silent try fails; each spoken word, replayed low-passed by the peach, scores and shoots the egg.
	[Fact]
	public void Tesla()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTesla lesson = LessonTypesTests.Open<LessonTesla>(game, "30027", "2001", false);
			game.Do("say");
			game.Do("tap MicButton");
			game.Do("wait 8");
			Assert.Empty(lesson.DoneObjects);
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			for (int i = 1; i <= 4; i++)
			{
				game.Do("tap MicButton");
				game.Do("wait 10");
				Assert.Equal(i, System.Linq.Enumerable.Count(lesson.DoneObjects));
			}
			AssertPassedOnServer(game, lesson, "30027");
		}
	}

	// F16 (IntMode ""): a silent word in the zoomer fails (the enemy attacks); each spoken word shoots the dragon's fire.
	[Fact]
	public void MagicCombat()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonMagicCombat lesson = LessonTypesTests.Open<LessonMagicCombat>(game, "30033", "2005", false);
			game.Do("say");
			game.Do("tap NextWord");
			game.Do("wait 10");
			Assert.Empty(lesson.DoneObjects);
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			for (int i = 1; i <= 3; i++)
			{
				game.Do("tap NextWord");
				game.Do("wait 10");
				Assert.Equal(i, System.Linq.Enumerable.Count(lesson.DoneObjects));
			}
			AssertPassedOnServer(game, lesson, "30033");
		}
	}
}
