/*
 * Queues a progress-blocker duration update, built from a duration and a day limit, into the
 * shared sync request through PushToSyncRequest, and records its name for analytics. When the
 * receiver runs, it either reports success at once because there is no sync request, or executes
 * that request and sends its URL to analytics. The success handler reports true to analytics and
 * listeners. The failure handler logs the error, reports it to analytics, and passes the request's
 * Error to listeners.
 */
using BestHTTP;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

using System;
using UnityEngine;

namespace Dramevio.PreSchool.Network {
    public class SetProgressBockerDurationReceiver : SyncReceiver {
        private SetProgressBlockerDurationRequest _setProgressBockerDurationRequest;

        public SetProgressBockerDurationReceiver(long duration, long dayLimit) {
            _setProgressBockerDurationRequest = new SetProgressBlockerDurationRequest(duration, dayLimit);
            PushToSyncRequest(_setProgressBockerDurationRequest);

            AnalyticsService.PushSyncRequestAnalyticsData("Set Progress Blocker Duration");
        }

        protected override void ReceiveInternal() {
            // With no sync request to execute, the update counts as successful without any network
            // call.
            if (_syncRequest == null) {
                AnalyticsService.SetProgressBlockerDurationRequest(new AnalyticsService.RequestResultTemplate(true));
                FireOnReceive(true, string.Empty);
            } else {
                _syncRequest.Execute();

                AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
            }
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            AnalyticsService.SetProgressBlockerDurationRequest(new AnalyticsService.RequestResultTemplate(true));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            // The failure path reads sender.Error for the log, the analytics event and the
            // listeners, so the request is expected to have set it.
            Debug.LogError("set progress blocker duration request failure: " + sender.Error);
            AnalyticsService.SetProgressBlockerDurationRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));

            FireOnReceive(false, sender.Error);
        }
    }
}
