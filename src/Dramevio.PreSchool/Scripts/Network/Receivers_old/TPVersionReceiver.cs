/*
 * Queues a TPVersionRequest, which always sends timestamp "0", into the shared sync request and
 * records it for analytics. When the response brings a typed result, UserProfile.IsOldUser is set
 * from versionTP and success is reported. A missing payload or result is reported as a failure
 * with an empty error string, and a request failure passes the request's Error on. With no sync
 * request, it reports success without touching IsOldUser.
 */
using System;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{

    public class TPVersionReceiver : SyncReceiver
    {
        private TPVersionRequest _request;

        public TPVersionReceiver()
        {
            _request = new TPVersionRequest();
            PushToSyncRequest(_request);

            AnalyticsService.PushSyncRequestAnalyticsData("TP Version");
        }

        protected override void ReceiveInternal()
        {
            // A null sync request skips the network call and leaves IsOldUser as it was.
            if (_syncRequest == null)
            {
                AnalyticsService.TPVersionRequest(new AnalyticsService.RequestResultTemplate(true));
                FireOnReceive(true, string.Empty);
            }
            else
            {
                _syncRequest.Execute();

                AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
            }
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            // Both the raw response object and the request's typed Result must be present to count
            // as success.
            if (response != null && _request.Result != null)
            {
                AnalyticsService.TPVersionRequest(new AnalyticsService.RequestResultTemplate(true));
                // Only versionTP 1 makes the user old; 0, 2 or any other value sets IsOldUser to
                // false.
                if (_request.Result.versionTP == 1)
                {
                    AppSettings.Instance.UserProfile.IsOldUser = true;
                }
                else
                {
                    AppSettings.Instance.UserProfile.IsOldUser = false;
                }
                FireOnReceive(true, string.Empty);
            }
            else
            {
                Debug.LogError("but respData == null");
                // A response that arrives without a usable result still reads sender.Error for
                // analytics, and listeners get an empty error string.
                AnalyticsService.TPVersionRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
                FireOnReceive(false, string.Empty);
            }
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            AnalyticsService.TPVersionRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            FireOnReceive(false, sender.Error);
        }
    }
}
