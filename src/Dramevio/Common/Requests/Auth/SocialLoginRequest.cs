/*
 * Logs in through WeChat by POSTing a JSON report to the social-login endpoint. The constructor
 * stores the WeChat ids, nickname and phone. OnPreExecute builds the report at execution time and
 * attaches it as a form, so the base class sends a POST.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Auth
{
	using Utils;
    using Dramevio.Core;

    public class SocialLoginRequest : AppDataRequest<LoginResponse>
    {
		private const string URL_FORMAT = "{0}/api/social-login";

        private string _oauthId;
        private string _wechatUnionId;
        private string _nickname;
        private string _phone;

        public SocialLoginRequest(string apiHost, string oauthId, string wechatUnionId, string nickname, string phone) : base(string.Empty)
        {
            RequestUrl = string.Format(URL_FORMAT, apiHost);

            _oauthId = oauthId;
            _wechatUnionId = wechatUnionId;
            _nickname = nickname;
            _phone = phone;
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form = new WWWForm();

            // oauthProvider and app are fixed values. The nickname is URL-encoded before going
            // into the JSON, while the ids are put in as given.
            var report = new Dictionary<string, string>
                         {
                             { "oauthId", _oauthId },
                             { "oauthProvider", "wechat" },
                             { "wechatUnionId", _wechatUnionId },
                             { "app", "TP" },
			                 { "nickname", UrlEncode(_nickname) }
                         };

            // phone is added only when non-empty, so a login without a phone omits the key
            // entirely.
            if (!string.IsNullOrEmpty(_phone)) report.Add("phone", _phone);

            var serializedReport = Utils.Json.SerializeToString(report, true);

            if (AppConfig.Instance.NetworkDebug)
                Debug.Log("SocialLoginRequest.Report = \n" + serializedReport);
            form.AddField("report", serializedReport);
            context.wwwForm = form;

            return base.OnPreExecute(context);
        }
    }
}
