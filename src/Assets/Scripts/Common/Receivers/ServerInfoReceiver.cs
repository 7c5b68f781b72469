/*
 * Requests server information through a sync request and stores it on
 * App.Instance.ServerInfoExtended. The constructor skips the request when the stored info was
 * received less than an hour ago. Otherwise it queues the request, and ReceiveInternal runs it.
 * The success or failure handler then records analytics and completes with FireOnReceive.
 */
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using System;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ServerInfoReceiver : SyncReceiver
    {
        private readonly ServerInfoRequest _serverInfoRequest;

        private const float _UPDATE_INTERVAL_MINUTES = 60f;

        public ServerInfoReceiver()
        {
            var serverInfo = App.Instance.ServerInfoExtended;
            // Example: info received 30 minutes ago skips the request and leaves
            // _serverInfoRequest null; info older than 60 minutes, or none at all, queues a new
            // request.
            if (serverInfo != null && serverInfo.receiveTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
            {
                _isReceivingSkipped = true;
                UnityEngine.Debug.Log("<color=blue>Server info update not needed</color>");
                return;
            }

            _serverInfoRequest = new ServerInfoRequest();
            PushToSyncRequest(_serverInfoRequest);
            AnalyticsService.PushSyncRequestAnalyticsData("Server Info");
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
            AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            // Replaces the stored server info; its receiveTime drives the constructor's one-hour
            // check the next time this receiver is built.
            App.Instance.ServerInfoExtended = _serverInfoRequest.Result.serverInfo;
            AnalyticsService.ServerInfoRequest(new AnalyticsService.RequestResultTemplate(true));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            AnalyticsService.ServerInfoRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            // The request's error object is passed through as the failure reason.
            FireOnReceive(false, sender.Error);
        }
    }
}
