using UnityEngine;
using System;

namespace Dramevio.WeChat 
{
	public class WeChatController : MonoBehaviour
	{
		public enum AuthenticateResultCode
		{
			ERR_OK = 0,
			ERR_COMM = -1,
			ERR_USER_CANCEL = -2,
			ERR_SENT_FAILED = -3,
			ERR_AUTH_DENIED = -4,
			ERR_UNSUPPORT = -5,
		}

        private WeChatPlugin _weChatPlugin;

        public event Action<int/*errCode*/, string/*error message or responce data*/> OnAuthenticate;

        public void Init(String appID)
        {
#if UNITY_EDITOR
            _weChatPlugin = new WeChatPluginEditor();
#elif UNITY_IOS
            _weChatPlugin = new WeChatPluginIOS();
#elif UNITY_ANDROID
            _weChatPlugin = new WeChatPluginAndroid();
#else
            _weChatPlugin = new WeChatPluginEditor();
#endif
            _weChatPlugin.Init(appID);
        }

        //callback from java 
        public void OnAuthResponce(string responce)
        {
            Debug.Log("OnAuthResponce " + responce);
            string[] tokens = responce.Split(new char[] { ',' });
            if (null != OnAuthenticate)
            {
                OnAuthenticate(Int32.Parse(tokens[0]), tokens[1]);
            }
        }

		public void Authenticate()
		{
            _weChatPlugin.Authenticate();
		}


		public bool IsWeChatInstalled()
		{
			return _weChatPlugin.IsWeChatInstalled();
		}

		public void ShareLink(bool isMoments, Texture2D thumbImage, string title, string desc, string url)
		{
            _weChatPlugin.ShareLink(isMoments, thumbImage, url, title, desc);
		}
	}
}
