// A1-A4, A9, A10, B1-B4, B7, B8, B16: the program's start from LoadMainMenuScene to the main menu against the server stand-in
// (first start with the region selector, a restart, a refused start), the window stack with the back key and the sign-up's nickname step.
using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	static List<string> Log()
	{
		List<string> log = new List<string>();
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		return log;
	}

	static string Ui(string key)
	{
		return LocalizationManager.GetString("talkingPetsUI", key);
	}

	[Fact]
	public void FirstStartAsksTheRegionThenFillsTheLoadingScreenAndTheNextStartGoesStraightToTheMenu()
	{
		using (GameFixture game = new GameFixture())
		{
			List<string> log = Log();
			game.Player.Open(PlayerHost.StartScene);
			game.Do("wait 3");
			game.Do("click WorldButton");
			game.Do("click ConfirmButton");
			LoadingScreenNew screen = App.Instance.WindowManager.CurrentLoadingScreen;
			List<float> progress = new List<float>();
			for (int i = 0; i < 400 && (progress.Count == 0 || screen.gameObject.activeSelf); i++)
			{
				Host.Run(0.02f);
				if (screen.gameObject.activeSelf)
					progress.Add(screen.Progress);
			}
			Assert.IsType<MainMenuScene>(Scene.Instance);
			Assert.Contains(progress, p => p > 0 && p < 1);
			Assert.Equal("1108", AppSettings.Instance.SPID);
			Assert.Contains(log, l => l == "Merge with existing sync request total size - 2");
			Assert.Contains("/", App.Instance.ServerInfoExtended.apiHost);
			Assert.NotNull(ResourcesManifestManager.Manifest);
			Assert.Equal("Network error", Ui("network_error"));
			Assert.DoesNotContain(log, l => l.Contains("Exception"));

			Host.Reset();
			PlayerHost restarted = new PlayerHost();
			Assert.NotNull(App.Instance);
			Assert.Equal("Network error", Ui("network_error"));
			restarted.Open(PlayerHost.StartScene);
			restarted.Execute("wait 2");
			Assert.IsType<MainMenuScene>(Scene.Instance);
			Assert.DoesNotContain("WorldButton", restarted.Execute("tree"));
		}
	}

	[Fact]
	public void ARefusedStartOffersRetryAndExitAndAnHttpErrorFailsTheRequest()
	{
		using (GameFixture game = new GameFixture())
		{
			List<string> log = Log();
			AppSettings.Instance.SPID = "9999";
			AppSettings.Instance.Save();
			game.Player.Open(PlayerHost.StartScene);
			game.Do("wait 2");
			Assert.IsType<Dialog>(App.Instance.WindowManager.LastWindowInStack);
			game.Do("click LeftButton");
			game.Do("wait 2");
			Assert.Equal(2, log.FindAll(l => l.StartsWith("Data loading failed (ServerResponseError)")).Count);
			game.Do("click RightButton");
			Assert.True(Host.QuitRequested);

			AppDataRequest<DataResponse> request = new AppDataRequest<DataResponse>("http://api.dramevio.local/service/none.jsp");
			bool failed = false;
			request.OnResponseFailure += (sender, response) => failed = true;
			request.Execute();
			game.Do("wait 1");
			Assert.True(failed);
			Assert.Equal(DataErrorType.ServerError, request.Error.errorType);
		}
	}

	[Fact]
	public void WindowsComeBackInStackOrderAndASignUpAsksTheNickname()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			WindowManager windows = App.Instance.WindowManager;
			game.Do("click _loginButton");
			game.Do("click UsernameButton");
			game.Do("click ForgotButton");
			Assert.IsType<ForgotPassWindow>(windows.LastWindowInStack);
			Devices.PressKey(KeyCode.Escape);
			game.Do("wait 0.1");
			Assert.True(windows.WindowEnterLogin.gameObject.activeSelf);
			Assert.Same(windows.WindowEnterLogin, windows.LastWindowInStack);
			game.Do("click WindowEnterLogin/_closeButton");
			Assert.Null(windows.LastWindowInStack);

			string email = "kid" + AccountFlow.NewPhone() + "@example.com";
			game.Do("click _loginButton");
			game.Do("click EmailButton");
			game.Do("type EmailInput " + email);
			game.Do("click ContinueButton");
			game.Do("wait 2");
			game.Do("type CodeInput " + AccountFlow.SmsCode(email));
			game.Do("click SubmitButton");
			game.Do("wait 2");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			game.Do("type PasswordInput secret");
			game.Do("type RepeatInput secret");
			game.Do("click SubmitButton");
			game.Do("wait 3");
			Assert.Contains("\"What shall we call you?\"", game.Do("tree"));
			game.Do("type EditBox Kim");
			game.Do("click OneButton");
			game.Do("wait 2");
			Assert.Equal("Kim", Host.FindAnyByName("MainMenuScene/_userName").GetComponent<Text>().text);
		}
	}

	[Fact]
	public void UrlsSplitIntoHostAndPath()
	{
		Assert.Equal("https://a.com", DramevioFileUtils.GetHostFromURL("https://a.com"));
		Assert.Equal("http://a.com", DramevioFileUtils.GetHostFromURL("http://a.com/x/y.mp3"));
		Assert.Equal("/x/y.mp3", DramevioFileUtils.GetUrlWithoutHost("http://a.com/x/y.mp3"));
	}
}
