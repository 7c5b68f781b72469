/*
 * Sends a WeChat authorization code with spid and app to the autologon JSP as a GET, asking for a
 * JSON reply and adding the platform name from PlatformKeys.Resolve.
 */
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
    public class WeChatAuthRequest : AppDataRequest<WeChatAuthResponce>
    {
        private const string _URL_FORMAT = "/main/autologon/wechat.jsp?response_type=json&av=1&spid={0}&app={1}&code={2}&platform_name={3}";

        public WeChatAuthRequest(string apiHost, string spid, string app, string code) : base(string.Empty)
        {
			var platform = PlatformKeys.Resolve();
            RequestUrl = string.Format(apiHost + _URL_FORMAT, spid, app, code, platform);
        }
    }
}
