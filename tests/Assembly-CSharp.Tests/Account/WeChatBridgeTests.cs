// C3 WeChat native bridge: the controller on its scene object, answered as the Java side does (SendMessage "OnAuthResponce").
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
}
