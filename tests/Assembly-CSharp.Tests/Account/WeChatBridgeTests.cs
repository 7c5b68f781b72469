// C3 WeChat native bridge: the controller on its scene object, answered as the Java side does (SendMessage "OnAuthResponce").
// C2 WeChat login from the main menu: a new WeChat user binds a phone by SMS code, a known one signs in at once (needs the server stand-in);
// the build takes the code's own no-platform plugin (WeChatPluginEditor), so the test answers as the WeChat app does.
using Dramevio.Core;
using Dramevio.WeChat;
using UnityEngine;
using Xunit;

public class WeChatBridgeTests
{
	[Fact]
	public void NativeAuthAnswerReachesOnAuthenticate()
	{
		using (GameFixture game = new GameFixture())
		{
			game.Player.Open("WeChatController");
			WeChatController controller = Object.FindObjectOfType<WeChatController>();
			int code = 1;
			string data = null;
			controller.OnAuthenticate += (c, d) => { code = c; data = d; };
			controller.Init("wx-app");
			controller.Authenticate();

			controller.OnAuthResponce("0,AUTH-CODE");

			Assert.True(controller.IsWeChatInstalled());
			Assert.Equal((int)WeChatController.AuthenticateResultCode.ERR_OK, code);
			Assert.Equal("AUTH-CODE", data);
		}
	}

	[Fact]
	public void WeChatUserBindsAPhoneAndSignsIn()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			string phone = AccountFlow.NewPhone();
			game.Do("click _loginButton");
			game.Do("click WeChatButton");
			WeChatAgrees("wx-new-user");
			game.Do("wait 2");
			AccountFlow.EnterPhoneAndCode(game, phone);
			game.Do("wait 1");

			string userId = AppSettings.Instance.AuthSettings.UserID;
			Assert.Equal(AppSettings.AuthorizationSettings.LoginSources.WeChat, AppSettings.Instance.AuthSettings.LoginSource);
			Assert.Equal("86" + phone, AccountFlow.ServerState()["Users"][userId]["Phone"].ToString());

			AppSettings.Instance.AuthSettings.UserID = null;
			game.Do("click _loginButton");
			game.Do("click WeChatButton");
			WeChatAgrees("wx-new-user");
			game.Do("wait 3");
			Assert.Equal(userId, AppSettings.Instance.AuthSettings.UserID);
		}
	}

	private static void WeChatAgrees(string authCode)
	{
		Object.FindObjectOfType<WeChatController>().OnAuthResponce("0," + authCode);
	}
}
