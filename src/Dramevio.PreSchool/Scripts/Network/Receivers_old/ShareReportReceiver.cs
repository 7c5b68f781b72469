/*
 * Posts a UserOutroJson to the share-report endpoint on the SNS host and keeps the typed response
 * for callers through Responce. An analytics event with the request URL is sent right after
 * Execute, before any outcome is known. Success stores the response and reports true; failure
 * clears it, sends a second, failed analytics event and reports the request's error.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Auth;
using UnityEngine;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;

namespace Dramevio.PreSchool.Network
{
    public class ShareReportReceiver : BaseReceiver
    {
        private ShareReportRequest _request;
        /// <summary>
        /// Stays null until a response arrives, and is set back to null on failure.
        /// </summary>
        private ShareReportResponse _responce;

        public ShareReportResponse Responce { get { return _responce; } }

        public ShareReportReceiver(UserOutroJson postData) : base(true)
        {
            _request = new ShareReportRequest(App.Instance.ServerInfo.snsHost, postData);
            _request.OnResponseSuccess += (sender, e) => { OnResponseSuccess(sender, e); };
            _request.OnResponseFailure += OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
            // Analytics
            var analyticsParams = new Dictionary<string, object> { { "URL:", _request.FullRequestUrl } };
            AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(), analyticsParams);
        }

        private void OnResponseSuccess(IAppDataRequest sender, object e)
        {
            Debug.Log("ShareReportRequest success");
            // The as cast gives null when the payload is not a ShareReportResponse, yet success is
            // still reported, so Responce can be null after success.
            _responce = e as ShareReportResponse;
            FireOnReceive(true, string.Empty);
        }

        private void OnResponseFailure(IAppDataRequest sender, object e)
        {
            Debug.LogError("ShareReportRequest failure");
            AnalyticsService.ShareReportRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            _responce = null;
            FireOnReceive(false, sender.Error);
        }
    }
}
