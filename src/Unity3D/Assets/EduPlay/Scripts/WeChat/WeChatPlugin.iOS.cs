/*
 * iOS WeChatPlugin that forwards each call to native functions linked into the app binary through
 * "__Internal".
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Dramevio.WeChat
{
    public class WeChatPluginIOS : WeChatPlugin
    {
        [DllImport("__Internal", EntryPoint = "_IsWeChatInstalled")]
        private static extern bool _IsWeChatInstalled();

        [DllImport("__Internal", EntryPoint = "_InitWeChat")]
        private static extern void _InitWeChat(string app_id);

        [DllImport("__Internal", EntryPoint = "_Authenticate")]
        private static extern void _Authenticate();

        /// <summary>
        /// Managed byte arrays cross to native code as a pointer, so the length is passed
        /// separately.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "_ShareLink")]
        private static extern void _ShareLink(bool moments, byte[] imageArray, uint arrayLen, string url, string title, string description);

        public bool IsWeChatInstalled()
        {
            return _IsWeChatInstalled();
        }

        public void Init(string app_id)
        {
            _InitWeChat(app_id);
        }

        public void Authenticate()
        {
            _Authenticate();
        }

        public void ShareLink(bool moments, Texture2D thumbnail, string url, string title, string description)
        {
            // The thumbnail must be non-null and readable for EncodeToPNG. Its PNG bytes and their
            // count are passed together to the native share call.
            var imageBytes = thumbnail.EncodeToPNG();
            _ShareLink(moments, imageBytes, (uint)imageBytes.Length, url, title, description);
        }
    }
}
