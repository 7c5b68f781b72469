// C12, C13: the main menu's login button opens the profile of a signed-in user; the profile changes the nickname and the birthday on the server and joins a class by its id (needs the server stand-in).
using System;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void LoginButtonOpensTheSignedInUsersProfileAndTheAnonymousUsersSignIn()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			game.Do("click _loginButton");
			Assert.IsType<UserInformationWindow>(App.Instance.WindowManager.LastWindowInStack);
			AccountFlow.AssertShows(game, "UserName [RectTransform, CanvasRenderer, Text] \"demo1108\"");

			game.Do("click NickButton");
			game.Do("type EditBox Kiddo");
			game.Do("click OneButton");
			game.Do("wait 2");
			Assert.Equal("Kiddo", AccountFlow.ServerState()["Users"][AppSettings.Instance.AuthSettings.UserID]["NickName"].ToString());
			Assert.Equal("Kiddo", Host.FindAnyByName("_userName").GetComponent<Text>().text);

			App.Instance.WindowManager.ClearWindowStack();
			AppSettings.Instance.AuthSettings.IsAnonUser = true;
			game.Do("click _loginButton");
			Assert.IsType<LoginTypeSelectorWindow>(App.Instance.WindowManager.LastWindowInStack);
		}
	}

	[Fact]
	public void ProfileEditsReachTheServerAndAClassIsJoined()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			string userId = AppSettings.Instance.AuthSettings.UserID;
			game.Do("click _loginButton");
			game.Do("click BirthDateButton");
			game.Do("click YearPrev");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			Assert.Equal(DateTime.Now.Year - 1, AppSettings.Instance.UserProfile.BirthDate.Value.Year);

			game.Do("click _loginButton");
			game.Do("click AddClassButton");
			game.Do("type EditBox 999");
			game.Do("click OneButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, LocalizationManager.GetString("talkingPetsUI", "class_info_not_found_class"));
			game.Do("click OneButton");
			game.Do("type EditBox 5001");
			game.Do("click OneButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, "Sunflower class");
			game.Do("click OneButton");
			game.Do("wait 2");

			var user = AccountFlow.ServerState()["Users"][userId];
			Assert.StartsWith((DateTime.Now.Year - 1) + "-", user["BirthDate"].ToString());
			Assert.Contains(userId, AccountFlow.ServerState()["Classes"]["5001"]["Members"].AsArray().Select(m => m.ToString()));
		}
	}
}
