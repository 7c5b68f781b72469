// C12, C13: the profile changes the nickname and the birthday on the server and joins a class by its id (needs the server stand-in).
using System;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void ProfileEditsReachTheServerAndAClassIsJoined()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			string userId = AppSettings.Instance.AuthSettings.UserID;
			UserInformationWindow profile = AccountFlow.Show<UserInformationWindow>();

			game.Do("click NickButton");
			game.Do("type EditBox Kiddo");
			game.Do("click OneButton");
			game.Do("wait 2");
			Assert.Equal("Kiddo", AppSettings.Instance.UserProfile.NickName);

			App.Instance.WindowManager.ShowWindow(profile);
			game.Do("click BirthDateButton");
			game.Do("click YearPrev");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			Assert.Equal(DateTime.Now.Year - 1, AppSettings.Instance.UserProfile.BirthDate.Value.Year);

			App.Instance.WindowManager.ShowWindow(profile);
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
			Assert.Equal("Kiddo", user["NickName"].ToString());
			Assert.StartsWith((DateTime.Now.Year - 1) + "-", user["BirthDate"].ToString());
			Assert.Contains(userId, AccountFlow.ServerState()["Classes"]["5001"]["Members"].AsArray().Select(m => m.ToString()));
		}
	}
}
