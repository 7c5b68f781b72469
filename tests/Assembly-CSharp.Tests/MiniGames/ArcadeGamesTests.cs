// F19-F24: the mini-games opened as lesson select opens them (topic loaded, then "lesson_scene"), played to their end on
// taps and speech; the result posted for the demo user comes back from the server as the lesson passed.
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool;
using Dramevio.PreSchool.RacingLesson;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ArcadeGamesTests
{
	private static string FoxWord()
	{
		return FoxController.Instance.SpeechBubble.GetComponentInChildren<Text>().text;
	}

	// F19: each spin lands on an unplayed word and credits it; three spins pass the lesson.
	[Fact]
	public void WheelSpinsCreditEachWord()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonWheelOfFortune lesson = LessonTypesTests.Open<LessonWheelOfFortune>(game, "30037", "2005");
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap spin_button");
				game.Do("wait 5");
			}
			Assert.Equal(100, lesson.GetPreparedResult().Score);
			game.Do("wait 6");
			Assert.True(LessonTypesTests.PassedOnServer(game, "30037"));
		}
	}

	// Runs frames until the condition holds (at most 40 s).
	private static void WaitFor(GameFixture game, System.Func<bool> condition)
	{
		for (int i = 0; i < 160 && !condition(); i++)
			game.Do("wait 0.25");
	}

	// F20: a card of another word turns back (no credit); the two cards of the fox's word make a pair, three pairs pass.
	[Fact]
	public void MatchedPairsPassAndAWrongCardTurnsBack()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonMatchPairs lesson = LessonTypesTests.Open<LessonMatchPairs>(game, "30039", "2005");
			System.Func<bool> asking = () => FoxController.Instance.SpeechBalloonIsShown && Object.FindObjectsOfType<MatchPairsCard>().All(c => !c.FaceVisible);
			string word = null;
			for (int round = 0; round < 3; round++)
			{
				WaitFor(game, () => asking() && FoxWord() != word);
				game.Do("wait 2");
				word = FoxWord();
				var cards = Object.FindObjectsOfType<MatchPairsCard>().ToLookup(c => App.Instance.MapModel.WordsList[c.WordID].Title == word);
				string wordId = cards[true].First().WordID;
				if (round == 0)
				{
					Host.Tap(cards[false].First().gameObject);
					game.Do("wait 1");
					WaitFor(game, asking);
					Assert.False(lesson.GetSuccessOnWord(wordId));
				}
				foreach (MatchPairsCard card in cards[true])
				{
					Host.Tap(card.gameObject);
					game.Do("wait 1");
				}
				WaitFor(game, () => lesson.GetSuccessOnWord(wordId));
			}
			game.Do("wait 8");
			Assert.True(LessonTypesTests.PassedOnServer(game, "30039"));
		}
	}

	// F21: a shot at another word's card fails (the word stays open); a shot at the named word's card wins it.
	[Fact]
	public void ShotAtTheNamedCardWinsAndAMissFails()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonShootingGame lesson = LessonTypesTests.Open<LessonShootingGame>(game, "30041", "2005");
			for (int round = 0; round < 4; round++)
			{
				WaitFor(game, () => FoxController.Instance.SpeechBalloonIsShown && Object.FindObjectsOfType<ShootingGameCard>().Length == 3);
				string word = FoxWord();
				var cards = Object.FindObjectsOfType<ShootingGameCard>().ToLookup(c => c.transform.Find("picture").GetChild(0).name.StartsWith(word));
				string wordId = App.Instance.MapModel.WordsList.First(w => w.Value.Title == word).Key;
				ShootingGameCard shot = cards[round > 0].First();
				Host.Tap(shot.gameObject);
				WaitFor(game, () => shot == null);
				Assert.Equal(round > 0, lesson.GetSuccessOnWord(wordId));
			}
			game.Do("wait 8");
			Assert.True(LessonTypesTests.PassedOnServer(game, "30041"));
		}
	}

	// F22: each picture is scratched free by dragging over the easel; three pictures pass.
	[Fact]
	public void ScratchedPicturesPass()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonScratchGame lesson = LessonTypesTests.Open<LessonScratchGame>(game, "30043", "2005");
			for (int i = 0; i < 12; i++)
			{
				game.Do("drag molbert_root(Clone) molbert_root(Clone)");
				game.Do("wait 1.5");
			}
			Assert.Equal(100, lesson.GetPreparedResult().Score);
			game.Do("wait 6");
			Assert.True(LessonTypesTests.PassedOnServer(game, "30043"));
		}
	}

	// F23: a silent answer after a tap on the card scores nothing and the card is asked again; spoken words send the kids
	// into the box one by one.
	[Fact]
	public void SpokenWordsSendPenguinsAndSilenceAsksAgain()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonPenguins lesson = LessonTypesTests.Open<LessonPenguins>(game, "30045", "2005");
			game.Do("say");
			game.Do("tap card");
			game.Do("wait 8");
			Assert.False(lesson.GetSuccessOnWord("40005"));
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			for (int i = 0; i < 3; i++)
			{
				game.Do("tap card");
				game.Do("wait 8");
				if (i == 0)
					Assert.Single(Object.FindObjectsOfType<KidPenguin>().Where(k => k.transform.parent.name == "penguins_root(Clone)"));
			}
			game.Do("wait 6");
			Assert.True(LessonTypesTests.PassedOnServer(game, "30045"));
		}
	}

	// F24: the tapped colour goes to the player's car; start sets off the race to each word's quest box. A silent answer
	// scores nothing and the word comes again; spoken words take the car over the finish line and pass the lesson.
	[Fact]
	public void PickedColourRacesAndSpokenWordsFinish()
	{
		using (GameFixture game = new GameFixture())
		{
			LessonRacing lesson = LessonTypesTests.Open<LessonRacing>(game, "30046", "2005");
			Material red = Host.FindAnyByName("red").GetComponent<CarMterialHolder>().RacerMaterial;
			game.Do("say");
			game.Do("tap red");
			game.Do("tap start");
			game.Do("wait 10");
			Assert.Same(red, Host.FindAnyByName("player/racer").GetComponent<SkinnedMeshRenderer>().sharedMaterial);
			Assert.Equal(1, Host.FindAnyByName("quest_box/holder").transform.childCount);
			Assert.Equal(0, lesson.GetPreparedResult().Score);
			game.Do("say " + SpeechRecognitionTests.Voice(game));
			game.Do("wait 40");
			LessonResult result = lesson.GetPreparedResult();
			Assert.True(result.Passed);
			Assert.Equal(4, result.Attempts.Count);
			Assert.True(LessonTypesTests.PassedOnServer(game, "30046"));
		}
	}
}
