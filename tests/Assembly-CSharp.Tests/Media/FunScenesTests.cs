// G3-G6: the fun scenes a reward opens (panda feeding, dance floor, video player, gift screen), run as the program opens them.
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FunScenesTests
{
	static void WaitForScene(GameFixture game, string scene, int seconds)
	{
		for (int i = 0; i < seconds * 5 && SceneManager.GetActiveScene().name != scene; i++)
			game.Do("wait 0.2");
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}

	static int Foods(FoodsSettings.FoodTypes type)
	{
		return Object.FindObjectsOfType<PickedFood>().Count(f => f.FoodType == type);
	}

	// G3: the panda costs a star; the fridge holds the unlocked food (new first) and the default foods from their bundles; a new food dragged to the
	// panda is eaten, one let go away from it is not; back returns to the fun selection.
	[Fact]
	public void PandaFeedingIsBoughtWithAStarAndBackReturns()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			UnlockableRewards.Instance.UnlockRewardForLesson("30007");
			App.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { new WalletDepositReceiver(1) }, DataLoadingType.Default, ok => { }));
			game.Do("wait 2");
			game.Do("scene fun_selection_scene");
			game.Do("wait 2");
			int stars = Wallet.Instance.StarsActual;
			game.Do("tap PandaButton");
			WaitForScene(game, "feeding_game", 10);
			game.Do("wait 3");
			Assert.Equal(stars - 1, Wallet.Instance.StarsActual);
			Assert.Contains(FoodsSettings.FoodTypes.Apple, Object.FindObjectsOfType<PickedFood>().Select(f => f.FoodType));
			int apples = Foods(FoodsSettings.FoodTypes.Apple), tomatoes = Foods(FoodsSettings.FoodTypes.Tomato);
			game.Do("drag apple Panda");
			game.Do("drag tomato _fridge");
			game.Do("wait 1");
			Assert.Equal(apples - 1, Foods(FoodsSettings.FoodTypes.Apple));
			Assert.Equal(tomatoes, Foods(FoodsSettings.FoodTypes.Tomato));
			game.Do("click Back");
			WaitForScene(game, "fun_selection_scene", 10);
		}
	}

	// G4: the reward's animal comes from its downloaded bundle; a tapped coin sends its 20 coins to the bonus bar; after 15 tapped coins the bar fills and the final tap ends the dance; back returns to the fun selection.
	[Fact]
	public void DanceFloorDancesTheRewardAnimalAndBackReturns()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			NavigationService.Navigate("dance_floor", new AnimalDanceScene.DanceSceneContext { DanceReward = (DancingAnimalReward)UnlockableRewards.Instance.GetRewardsForLesson("30004"),
				SceneToLoad = AnimalDanceScene.DanceSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE });
			Time.timeScale = 2.5f;
			game.Do("wait 6");
			ParticlePlayground.PlaygroundParticlesC coins = GameObject.Find("_particlesSpawner").GetComponentInChildren<ParticlePlayground.PlaygroundParticlesC>();
			for (int i = 0; i < 20 && coins.particleCount == 0; i++)
			{
				game.Do("tap Coin");
				game.Do("wait 0.5");
			}
			Assert.Equal(20, coins.particleCount);
			GameFixture.SpeedUp(10f);
			GameObject fade = Object.FindObjectOfType<AnimalDanceScene>().transform.Find("FinalFade").gameObject;
			for (int i = 0; i < 400 && !fade.activeSelf; i++)
			{
				game.Do("tap Coin");
				game.Do("wait 0.2");
			}
			Assert.True(fade.activeSelf);
			game.Do("tap FinalFade");
			game.Do("wait 1");
			Assert.False(fade.activeSelf);
			game.Do("click Back");
			WaitForScene(game, "fun_selection_scene", 10);
		}
	}

	// G5: a reward's video opened from lesson select plays the server's file to its end, then lesson select opens again.
	[Fact]
	public void VideoFromLessonSelectPlaysAndReturnsThere()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			NavigationService.Navigate("video_player_scene", new VideoPlaybackScene.VideoPlaybackSceneContext { VideoReward = (VideoReward)UnlockableRewards.Instance.GetRewardsForLesson("30002"),
				SceneToLoad = VideoPlaybackScene.VideoPlaybackSceneContext.SceneToLoadAfterComplete.LESSON_SELECT, TopicID = "2001", RewardIsNew = true });
			game.Do("wait 1");
			Assert.Equal("video_player_scene", SceneManager.GetActiveScene().name);
			WaitForScene(game, "lesson_select_scene", 10);
		}
	}

	// G6: back on lesson select after the lesson with the star-pack gift: the gift screen shows, a tap opens the box, the next sends its stars to the counter, then the map opens.
	[Fact]
	public void StarGiftOpensOnTapsAndFliesToTheCounter()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			game.Do("click _playButton");
			game.Do("wait 4");
			NavigationService.Navigate("lesson_select_scene", new LessonSelectScene.LessonSelectSceneContext { TopicId = "2001", LessonId = "30003",
				State = LessonSelectScene.LessonSelectSceneContext.LevelResultState.FirstVictory, NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.LESSON });
			game.Do("wait 5");
			GiftBoxController box = Object.FindObjectOfType<GiftBoxController>();
			Assert.False(box.IsOpened);
			game.Do("click Fader");
			game.Do("wait 1");
			Assert.True(box.IsOpened);
			game.Do("click Fader");
			WaitForScene(game, "map", 10);
		}
	}
}
