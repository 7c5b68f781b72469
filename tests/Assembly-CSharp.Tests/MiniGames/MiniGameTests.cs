// F12-F18: the mini-games opened as lesson select opens them (topic loaded, then "lesson_scene"), played to their end.
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MiniGameTests
{
	private static T Open<T>(GameFixture game, string topicId, string lessonId) where T : BaseLesson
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
			LessonWhackAMole lesson = Open<LessonWhackAMole>(game, "2002", "30035");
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
			LessonLuckyDip lesson = Open<LessonLuckyDip>(game, "2001", "30031");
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
			LessonFillWord lesson = Open<LessonFillWord>(game, "2001", "30029");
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
			LessonABC lesson = Open<LessonABC>(game, "2001", "30030");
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
			LessonSnails lesson = Open<LessonSnails>(game, "2002", "30007");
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
			LessonTesla lesson = Open<LessonTesla>(game, "2001", "30027");
			game.Do("say");
			game.Do("tap MicButton");
			game.Do("wait 8");
			Assert.Empty(lesson.DoneObjects);
			game.Do("say " + Voice(game));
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
			LessonMagicCombat lesson = Open<LessonMagicCombat>(game, "2002", "30033");
			game.Do("say");
			game.Do("tap NextWord");
			game.Do("wait 10");
			Assert.Empty(lesson.DoneObjects);
			game.Do("say " + Voice(game));
			for (int i = 1; i <= 3; i++)
			{
				game.Do("tap NextWord");
				game.Do("wait 10");
				Assert.Equal(i, System.Linq.Enumerable.Count(lesson.DoneObjects));
			}
			AssertPassedOnServer(game, lesson, "30033");
		}
	}

	// 0.6 s of a voiced tone, then silence (16 kHz mono WAV).
	private static string Voice(GameFixture game)
	{
		string path = System.IO.Path.Combine(game.DataFolder, "voice.wav");
		using (var w = new System.IO.BinaryWriter(System.IO.File.Create(path)))
		{
			w.Write("RIFF".ToCharArray());
			w.Write(36 + 32000);
			w.Write("WAVEfmt ".ToCharArray());
			foreach (int v in new[] { 16, 1 << 16 | 1, 16000, 32000, 16 << 16 | 2 })
				w.Write(v);
			w.Write("data".ToCharArray());
			w.Write(32000);
			for (int i = 0; i < 16000; i++)
				w.Write((short)(i < 9600 ? 8000 * System.Math.Sin(2 * System.Math.PI * 180 * i / 16000.0) : 0));
		}
		return path;
	}
}
