// C4-C8, C10: registering by phone and by e-mail, signing in by password and by username, forgotten passwords, a sign-in on another device since (needs the server stand-in).
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.PreSchool;
using Xunit;

public class SignInTests
{
	static string Text(string key)
	{
		return LocalizationManager.GetString("talkingPetsUI", key);
	}

	[Fact]
	public void PhoneRegistersWithSmsCodeThenSignsInByPassword()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			string phone = AccountFlow.NewPhone();
			game.Do("click _loginButton");
			game.Do("click MobileButton");
			AccountFlow.EnterPhoneAndCode(game, phone);
			game.Do("type PasswordInput pw-" + phone);
			game.Do("type RepeatInput pw-" + phone);
			game.Do("click SubmitButton");
			game.Do("wait 3");
			string userId = AppSettings.Instance.AuthSettings.UserID;
			Assert.False(string.IsNullOrEmpty(userId));
			Assert.Equal("86" + phone, AppSettings.Instance.UserProfile.Phone);

			AppSettings.Instance.AuthSettings.UserID = null;
			game.Do("click _loginButton");
			game.Do("click MobileButton");
			game.Do("type PhoneInput " + phone);
			game.Do("click ContinueButton");
			game.Do("wait 2");
			game.Do("type PasswordInput wrong");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, Text("login_wnd_not_exists_error_message"));
			game.Do("click OneButton");
			game.Do("type PasswordInput pw-" + phone);
			game.Do("click SubmitButton");
			game.Do("wait 3");
			Assert.Equal(userId, AppSettings.Instance.AuthSettings.UserID);
		}
	}

	[Fact]
	public void EmailRegistersWithCodeAndUsername()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			string name = "kid" + AccountFlow.NewPhone();
			game.Do("click _loginButton");
			game.Do("click EmailButton");
			game.Do("type EmailInput " + name + "@example.com");
			game.Do("click ContinueButton");
			game.Do("wait 2");
			game.Do("type CodeInput " + AccountFlow.SmsCode(name + "@example.com"));
			game.Do("click SubmitButton");
			game.Do("wait 2");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			game.Do("type PasswordInput secret");
			game.Do("type RepeatInput secret");
			game.Do("click SubmitButton");
			game.Do("wait 3");
			Assert.False(string.IsNullOrEmpty(AppSettings.Instance.AuthSettings.UserID));
			Assert.Equal(name + "@example.com", AppSettings.Instance.UserProfile.Email);
		}
	}

	[Fact]
	public void UsernameWindowChecksFieldsSignsInAndRetrievesPasswords()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			game.Do("click _loginButton");
			game.Do("click UsernameButton");
			game.Do("click SubmitButton");
			AccountFlow.AssertShows(game, Text("login_empty_username"));
			game.Do("click OneButton");

			game.Do("type UserNameInput demo1108");
			game.Do("type PasswordInput nope");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, Text("login_wnd_not_exists_error_message"));
			game.Do("click OneButton");

			game.Do("click ForgotButton");
			game.Do("type EmailInput nobody@example.com");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, Text("forgot_password_wnd_unknown_email_error_message"));
			game.Do("click OneButton");
			game.Do("click _closeButton");

			game.Do("type UserNameInput demo1108");
			game.Do("type PasswordInput demo");
			game.Do("click SubmitButton");
			game.Do("wait 3");
			Assert.Equal("demo1108", AppSettings.Instance.UserProfile.UserName);
			Assert.False(UnityEngine.PlayerPrefs.HasKey("AppSettings.Auth.Password"));
		}
	}

	[Fact]
	public void LessonOfAnEarlierSignInSendsBackToTheMainMenuWithTheMessage()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			// The same user signs in on another device.
			new LoginRequest(App.Instance.ServerInfo.apiHost, "demo1108", "demo").Execute();
			game.Do("wait 2");
			NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = "30002", TopicId = "2001" });
			game.Do("wait 4");
			Assert.IsType<MainMenuScene>(Scene.Instance);
			AccountFlow.AssertShows(game, Text("multi_login_error"));
		}
	}
}
