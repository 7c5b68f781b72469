/*
 * Reports WeChat as installed, ignores init and login, and opens a shared link's URL with
 * Application.OpenURL.
 */
namespace Dramevio.WeChat
{
public class WeChatPluginEditor : WeChatPlugin	
{
	public bool IsWeChatInstalled()
	{
		return true;
	}

	public void Init(string wechatID)
	{
	}
	public void Authenticate()
	{
	}
	public void ShareLink(bool moments, UnityEngine.Texture2D thumbnail, string url, string title, string desc)
	{
		UnityEngine.Application.OpenURL(url);
	}
}
		
}
