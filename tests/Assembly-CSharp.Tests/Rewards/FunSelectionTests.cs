// G1/G2/G5: the fun selection after sign-in: a cartoon tile is refused without stars, bought with stars on the server,
// played in the video scene (the server's MP4 through the EasyMovieTexture stand-in) and the scene returns to the fun selection.
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class FunSelectionTests
{
	static void TapCartoon(GameFixture game)
	{
		RewardsGalleryTile tile = Object.FindObjectsOfType<RewardsGalleryTile>().Single(t => t.Data is CartoonAlphabetReward);
		Host.Tap(tile.transform.Find("_playButton").gameObject);
		game.Do("wait 1");
	}

	// Signs in the region's demo user with the request the username window sends, keeping what the window keeps.
	internal static void SignIn(GameFixture game)
	{
		AccountFlow.StartMainMenu(game, "1108");
		LoginRequest login = new LoginRequest(App.Instance.ServerInfo.apiHost, "demo1108", "demo");
		login.OnResponseSuccess += (sender, response) =>
		{
			AppSettings.Instance.AuthSettings.UserID = ((LoginResponse)response).UserId;
			AppSettings.Instance.AuthSettings.SigninID = ((LoginResponse)response).SigninId;
		};
		login.Execute();
		game.Do("wait 2");
		Assert.False(string.IsNullOrEmpty(AppSettings.Instance.AuthSettings.UserID));
	}

	static void WaitForScene(GameFixture game, string scene)
	{
		for (int i = 0; i < 50 && SceneManager.GetActiveScene().name != scene; i++)
			game.Do("wait 0.2");
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void CartoonIsRefusedWithoutStarsThenBoughtAndPlayed()
	{
		using (GameFixture game = new GameFixture())
		{
			SignIn(game);
			UnlockableRewards.Instance.Clear();
			UnlockableRewards.Instance.UnlockRewardForLesson("30002");
			game.Do("scene fun_selection_scene");
			game.Do("wait 2");
			int before = Wallet.Instance.StarsActual;

			if (before == 0)
			{
				TapCartoon(game);
				Assert.Equal("fun_selection_scene", SceneManager.GetActiveScene().name);
			}
			App.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { new WalletDepositReceiver(2) }, DataLoadingType.Default, ok => { }));
			game.Do("wait 2");
			Assert.Equal(before + 2, Wallet.Instance.StarsActual);

			TapCartoon(game);
			WaitForScene(game, "video_player_scene");
			Assert.Equal(before + 1, Wallet.Instance.StarsActual);
			WaitForScene(game, "fun_selection_scene");
		}
	}
}
