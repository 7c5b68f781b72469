// Stand-in for the game's Java WeChat plugin (com.dramevio.WeChatIntegration, over the WeChat SDK) on the Android device
// stand-in, a sign-in service: WeChat counts as installed, and Authenticate answers as the WeChat app does once the user
// agrees, through UnitySendMessage("App", "OnAuthResponce", "0,<auth code>"); the code is this device's WeChat user's.
using UnityEngine.StandIn;

namespace UnityEngine
{
	internal static class WeChatIntegration
	{
		public const string ClassName = "com.dramevio.WeChatIntegration";

		public static object Call(AndroidJavaObject plugin, string methodName)
		{
			if (methodName == "Instance")
				return plugin;
			if (methodName == "IsWeChatInstalled")
				return true;
			GameObject app = GameObject.Find("App");
			if (methodName == "Authenticate" && app != null)
				Lifecycle.SendMessage(app, "OnAuthResponce", "0,wx" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12));
			return null;
		}
	}
}
