/*
 * Desktop WeChatPlugin: it always reports WeChat as installed, does nothing on Init and
 * Authenticate, and shares by opening the URL with Application.OpenURL, ignoring the thumbnail,
 * title and description.
 */
using UnityEngine;

namespace Dramevio.WeChat
{
    public class WeChatPluginPC : WeChatPlugin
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

        public void ShareLink(bool moments, Texture2D thumbnail, string url, string title, string desc)
        {
            Application.OpenURL(url);
        }
    }
}
