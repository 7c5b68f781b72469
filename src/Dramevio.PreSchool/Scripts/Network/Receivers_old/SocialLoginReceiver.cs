/*
 * Sends a social login with an OAuth id, union id, nickname and an optional phone to the API host,
 * and exposes both the request and the typed login response. Success stores the payload as a
 * LoginResponse and reports true; failure clears the stored response and reports the request's
 * error.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Auth;
using UnityEngine;
using Dramevio.Common.Requests.Core;

namespace Dramevio.PreSchool.Network
{
    public class SocialLoginReceiver : BaseReceiver
    {
        private SocialLoginRequest _request;
        private LoginResponse _response;

        /// <summary>
        /// The phone defaults to null and is passed to the request unchanged.
        /// </summary>
        public SocialLoginReceiver(string oauthId, string unionId, string nickname, string phone = null) : base(true)
        {
            _request = new SocialLoginRequest(App.Instance.ServerInfo.apiHost, oauthId, unionId, nickname, phone);
            _request.OnResponseSuccess += (sender, e) => { SocialLoginRequest_OnResponseSuccess(sender, e); };
            _request.OnResponseFailure += SocialLoginRequest_OnResponseFailure;
        }

        public SocialLoginRequest Request { get { return _request; } }

        public LoginResponse Responce { get { return _response; } }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void SocialLoginRequest_OnResponseSuccess(IAppDataRequest sender, object e)
        {
            Debug.Log("WeChatAuthRequest success");
            // The as cast gives null for a payload of another type, while success is still
            // reported.
            _response = e as LoginResponse;
            FireOnReceive(true, string.Empty);
        }

        private void SocialLoginRequest_OnResponseFailure(IAppDataRequest sender, object e)
        {
            Debug.LogError("WeChatAuthRequest failure");
            _response = null;
            FireOnReceive(false, sender.Error);
        }
    }
}
