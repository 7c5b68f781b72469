// E1-E7, E10-E13, F1: lessons opened as lesson select opens them (their topic loaded, then "lesson_scene"), run through their scenario.
using System.Collections.Generic;
using System.Linq;
using CrazyMinnow.SALSA;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using Preschool.Zoomer;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LessonTests
{
	private static LessonTapListen OpenTapListenLesson(GameFixture game)
	{
		return (LessonTapListen)LessonTypesTests.Open<BaseLesson>(game, "30014", "2001", false);
	}

	// F1/E2/E5: each tapped word scores full points; after the last one the tablet closes the lesson as passed.
	[Fact]
	public void TappedWordsScoreAndTheLessonPasses()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTapListen lesson = OpenTapListenLesson(game);
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("tap " + word);
				game.Do("wait 3");
			}
			LessonResult result = lesson.GetPreparedResult();
			game.Do("wait 4");

			Assert.True(result.Passed);
			Assert.Equal(100, result.Score);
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

	// E6/E7/E11/E12: the finger points at the tutorial word; tapped, it shows its bubble and its accepted mark, then the fox says the tutorial's last phrase.
	[Fact]
	public void TutorialWordGetsFingerBubbleMarkAndFoxPhrase()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenTapListenLesson(game);
			Assert.NotNull(Object.FindObjectOfType<TapFinger>());
			game.Do("tap cat");
			List<string> seen = new List<string>();
			for (int i = 0; i < 200; i++)
			{
				Host.Run(0.01f);
				foreach (UBubble bubble in Object.FindObjectsOfType<UBubble>())
					seen.Add(bubble.GetComponentInChildren<Text>().text);
				if (Host.FindAnyByName("state_accept(Clone)") != null)
					seen.Add("accepted");
			}

			Assert.Null(Object.FindObjectOfType<TapFinger>());
			Assert.Contains("cat", seen);
			Assert.Contains("accepted", seen);
			Assert.Equal("tutorialtaplistenfinish", Object.FindObjectOfType<Salsa3D>().audioClip.name);
		}
	}

	// F1 (animated version) and A16: the asset set's own scene plays each tapped word's timeline, whose word audio track
	// says the word; all three pass the lesson.
	[Fact]
	public void AnimatedSentenceLessonPlaysEachWordsTimeline()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonAnimatedTapListen lesson = (LessonAnimatedTapListen)LessonTypesTests.Open<BaseLesson>(game, "30015", "2001", false);
			int played = 0;
			foreach (PlayableDirector director in Object.FindObjectsOfType<PlayableDirector>())
				director.played += d => played++;
			foreach (string word in new[] { "cat", "dog", "fish" })
			{
				game.Do("tap " + word);
				game.Do("wait 3");
				Assert.Contains(word, Object.FindObjectsOfType<AudioSource>().Where(s => s.clip != null).Select(s => s.clip.name));
			}

			Assert.Equal(3, played);
			Assert.True(lesson.GetPreparedResult().Passed);
		}
	}

	// E13: the zoomer, made in a tap-and-repeat lesson as its zoomer mode makes it, shows a copy of a word's object with its title and mic, and takes them away.
	[Fact]
	public void ZoomerShowsTheWordWithTitleAndMic()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonTypesTests.Open<BaseLesson>(game, "30002", "2001", false);
			Zoomer zoomer = Zoomer.CreateInstance();
			zoomer.SetContents(Host.FindAnyByName("cat"));
			zoomer.SetTitle("cat");
			Mic mic = zoomer.ShowMic();
			game.Do("wait 1");
			Assert.Equal("cat", zoomer.GetComponentInChildren<TransformInZoomer>().name.Replace("(Clone)", ""));
			Assert.Equal("cat", Object.FindObjectOfType<ZoomerTitle>().Text);
			Assert.True(mic.gameObject.activeInHierarchy);

			Object.Destroy(zoomer.gameObject);
			game.Do("wait 1");
			Assert.Null(Object.FindObjectOfType<ZoomerTitle>());
		}
	}

	// E1/E4: back cancels the lesson and returns to lesson select.
	[Fact]
	public void BackCancelsTheLessonToLessonSelect()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenTapListenLesson(game);
			game.Do("tap cat");
			game.Do("wait 2");
			game.Do("click Back");
			game.Do("wait 2");

			Assert.Equal("lesson_select_scene", SceneManager.GetActiveScene().name);
		}
	}
}
