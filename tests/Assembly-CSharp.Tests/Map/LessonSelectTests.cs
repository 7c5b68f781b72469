// D5-D8 lesson select and the G8 star wallet, run through the program's own navigation and receivers against the server stand-in.
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LessonSelectTests
{
	private static void OpenTopic(GameFixture game, string topicId)
	{
		AppSettings.Instance.SPID = "1001";
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 6");
		NavigationService.Navigate("lesson_select_scene", new LessonSelectScene.LessonSelectSceneContext { TopicId = topicId });
		game.Do("wait 4");
		Assert.IsType<LessonSelectScene>(Scene.Instance);
	}

	// D6 old: only the first lesson is open; a locked lesson's tap keeps the user here, the open one starts it.
	[Fact]
	public void LockedLessonStaysShutAndTheOpenOneStarts()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenTopic(game, "2001");
			game.Do("tap lesson_2");
			game.Do("wait 2");
			Assert.IsType<LessonSelectScene>(Scene.Instance);

			game.Do("tap lesson_1");
			game.Do("wait 2");
			Assert.Equal("lesson_scene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}

	// D6 new: a package split by days shows one day page of lessons (fewer than five lessons make one-lesson pages);
	// a day button turns the page under the clouds, whose animation events clear them again.
	[Fact]
	public void SplitByDaysShowsOneDayPage()
	{
		using (GameFixture game = new GameFixture())
		{
			OpenTopic(game, "2003");
			Assert.True(Object.FindObjectOfType<LessonSelectSceneBehaviourNew>().enabled);
			Assert.NotNull(Host.FindAnyByName("lesson_1"));
			Assert.Null(Host.FindAnyByName("lesson_2"));

			game.Do("click day_2");
			game.Do("wait 1.5");
			Assert.NotNull(Host.FindAnyByName("lesson_2"));
			Assert.Null(Host.FindAnyByName("lesson_1"));
			Assert.Null(Host.FindAnyByName("Clouds"));
		}
	}

	// G8: stars come from deposits; a withdrawal spends only what the balance holds and never adds.
	[Fact]
	public void StarsAreSpentOnlyFromTheBalance()
	{
		using (GameFixture game = new GameFixture())
		{
			AppSettings.Instance.SPID = "1001";
			game.Player.Open(PlayerHost.StartScene);
			game.Do("wait 6");
			AppSettings.Instance.AuthSettings.UserID = UnitySingleton<App>.Instance.SpidInfo.demoUser.userId;

			Assert.True(Receive(new WalletBalanceReceiver()));
			int stars = Wallet.Instance.Stars;
			Assert.True(Receive(new WalletDepositReceiver(2)));
			Assert.True(Receive(new WalletWithdrawReceiver()));
			Assert.Equal(stars + 1, Wallet.Instance.Stars);
			Assert.False(Receive(new WalletWithdrawReceiver(-(stars + 2))));
			Assert.False(Receive(new WalletWithdrawReceiver(5)));
			Assert.Equal(stars + 1, Wallet.Instance.Stars);
		}
	}

	public static bool Receive(IReceiver receiver)
	{
		bool? loaded = null;
		receiver.OnReceive += (ok, error, type) => loaded = ok;
		receiver.Receive();
		for (int i = 0; i < 100 && loaded == null; i++)
			Host.Run(0.05f);
		return loaded == true;
	}
}
