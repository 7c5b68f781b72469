/*
 * Forwards each WeChat call to a Java singleton through Unity's Android bridge. Init fetches that
 * instance and passes it the app ID, so Init must run before any other call.
 */
using System;
using UnityEngine;

namespace Dramevio.WeChat
{
	public class WeChatPluginAndroid : WeChatPlugin
	{
        private AndroidJavaObject _shareItem;

        public WeChatPluginAndroid() { }

		public bool IsWeChatInstalled()
		{
            // Any exception, including a call made before Init, is swallowed and the method
            // reports false.
            Boolean ret = false;
            try
            {
                ret = _shareItem.Call<Boolean>("IsWeChatInstalled", new object[] { });

            }
            catch { }
            return ret;
		}

		public void Init(String wechatID)
		{
            // find a reference to the shareItem class
            AndroidJavaClass jc = new AndroidJavaClass("com.dramevio.WeChatIntegration");
            
            // get instance of plugin class
            _shareItem = jc.CallStatic<AndroidJavaObject>("Instance");
            
            _shareItem.Call("InitWeChat", new object[] { wechatID });
            
		}

		public void Authenticate()
		{
            _shareItem.Call("Authenticate", new object[] {  });
		}

        public void ShareLink(bool moments, Texture2D thumbnail, String url, String title, String desc)
        {
            // Arguments go as one positional array, so their order must match the Java method's
            // parameters; the thumbnail crosses as PNG bytes.
            _shareItem.Call("ShareWebPage", new System.Object[] {
                moments, thumbnail.EncodeToPNG() /*byte [] */, url, title, desc
            } );        
        }
    }
}
