// D map and lesson select, played as the Player does against the game server stand-in (http_proxy; .ci/run starts it).
using System;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool.Network;
using Dramevio.PreSchool.UI;
using UnityEngine;
using Xunit;

public class MapTests
{
	// A returning user of SPID 1001 starts the program and taps Play on the main menu.
	private static void OpenMap(GameFixture game)
	{
		AppSettings.Instance.SPID = "1001";
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 6");
		game.Do("click _playButton");
		game.Do("wait 5");
		Assert.IsType<MapScene>(Scene.Instance);
	}

	// D1, D2, D5, D6 (old): package 101 opens into its topics; the free topic opens its lessons; back returns to the map.
	[Fact]
	public void FreeTopicOpensItsLessonsAndBackReturnsToTheMap()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenMap(game);
			game.Do("tap package_101");
			game.Do("wait 3");
			Assert.Equal(SwipeCamera.CameraMode.topic, SwipeCamera.Instance.CurrCameraMode);

			game.Do("tap topic_container_1");
			game.Do("wait 4");
			Assert.IsType<LessonSelectScene>(Scene.Instance);
			Assert.False(UnityEngine.Object.FindObjectOfType<LessonSelectSceneBehaviourNew>().enabled);
			Assert.NotNull(Host("lesson_1"));

			game.Do("click _backButton");
			game.Do("wait 4");
			Assert.IsType<MapScene>(Scene.Instance);
		}
	}

	// D1: a topic of a package the user doesn't own asks to buy instead of opening.
	[Fact]
	public void NotOwnedTopicAsksToBuy()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenMap(game);
			game.Do("tap package_101");
			game.Do("wait 3");
			game.Do("tap topic_container_2");
			game.Do("wait 2");
			game.Do("tap topic_container_2");
			game.Do("wait 2");
			Assert.IsType<MapScene>(Scene.Instance);
			Assert.NotNull(UnitySingleton<App>.Instance.WindowManager.LastWindowInStack);
		}
	}

	// D3: the debug cheat's receiver moves the package's start date on the server; the progress read back has it.
	[Fact]
	public void PackageStartDateMovesOnTheServer()
	{
		using (GameFixture game = new GameFixture())
		{
			AppSettings.Instance.SPID = "1001";
			game.Player.Open(PlayerHost.StartScene);
			game.Do("wait 6");
			string userId = AppSettings.Instance.AuthSettings.UserID = UnitySingleton<App>.Instance.SpidInfo.demoUser.userId;
			DateTime date = DateTime.Today.AddDays(-4);

			Assert.True(LessonSelectTests.Receive(new UpdatePackageTimestampReceiver(date, userId, "101")));
			Assert.True(LessonSelectTests.Receive(new LearningProgressReceiver()));
			Assert.Equal(date, UnitySingleton<App>.Instance.MapModel.GetPackage("101").StartLearningDate.ToLocalTime().Date);
		}
	}

	// D4, D9: once today's play time reaches the parent's limit, a free topic and the fun-loop button show the
	// play-time window and stay on the map; without a limit the fun-loop button opens the fun selection.
	[Fact]
	public void PlayTimeLimitStopsTopicsAndTheFunLoop()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenMap(game);
			WindowManager windows = UnitySingleton<App>.Instance.WindowManager;
			SessionBlocker.Instance.Clear();
			SessionBlocker.Instance.SessionBlockTime = 60000;
			SessionBlocker.Instance.AddCurrentSessionTime(60000);
			game.Do("tap package_101");
			game.Do("wait 3");
			game.Do("tap topic_container_1");
			game.Do("wait 2");
			Assert.Same(windows.WindowSessionBlocked, windows.LastWindowInStack);
			windows.HideWindow();
			game.Do("click FunLoopButton");
			game.Do("wait 2");
			Assert.Same(windows.WindowSessionBlocked, windows.LastWindowInStack);
			Assert.IsType<MapScene>(Scene.Instance);

			windows.HideWindow();
			SessionBlocker.Instance.SessionBlockTime = 0;
			game.Do("click FunLoopButton");
			game.Do("wait 3");
			Assert.Equal("fun_selection_scene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}

	private static GameObject Host(string name)
	{
		return UnityEngine.StandIn.Host.FindAnyByName(name);
	}
}
