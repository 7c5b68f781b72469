/*
 * WeChat bridge contract: install check, initializing with an ID, authentication, and sharing
 * links to chat or moments.
 */
using UnityEngine;

namespace Dramevio.WeChat
{
    public interface WeChatPlugin
    {
        bool IsWeChatInstalled();

        void Init(string wechatID);

        void Authenticate();

        void ShareLink(bool moments, Texture2D thumbnail, string url, string title, string desc);
    }
}
