/*
 * Fetches the app's content version and any offered application update as one sync request, then
 * acts on the reply. The constructor first removes a leftover update download. It skips the
 * request entirely when the stored version response is under an hour old; otherwise it queues the
 * request, which ReceiveInternal later executes. On success, a changed content version clears the
 * manifest and cache and the response is stored. When an app update is offered, control passes to
 * ApplicationUpdateService before the result is reported through FireOnReceive.
 */
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using System.Collections.Generic;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class AppVersionReceiver : SyncReceiver
    {
        private const float _UPDATE_INTERVAL_MINUTES = 60f;

        private readonly AppVersionRequest _versionInfoRequest;

        public AppVersionReceiver()
        {
            // After update, delete apk for proper file overwriting

            (new ApplicationUpdateService()).CheckDeleteTempUpdateFile();

            var versionResponse = AppSettings.Instance.UserSettings.ContentVersionResponse;
            // Example: a response received 59 minutes ago is reused and _versionInfoRequest stays
            // null; one received 61 minutes ago triggers a new request.
            if (versionResponse != null && versionResponse.receiveTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
            {
                _isReceivingSkipped = true;
                UnityEngine.Debug.Log("<color=blue>App version update not needed</color>");
                return;
            }

            // Only the first configured feature's id is sent, and the same id is used for every
            // lookup in this class.
            _versionInfoRequest = new AppVersionRequest(AppSettings.Instance.APP_VERSION, AppSettings.Instance.Features[0].FeatureId);

            PushToSyncRequest(_versionInfoRequest);
            AnalyticsService.PushSyncRequestAnalyticsData("App Version");
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
            AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            AppVersionResponse appVersionRequestResponse = _versionInfoRequest.Result;

            AppContentData versionInfoResponse;
            // Both a null result and a missing entry for this feature id and app version count as
            // failure, reported to analytics with code "1".
            if (appVersionRequestResponse == null || !appVersionRequestResponse.TryGetContentVersion(AppSettings.Instance.Features[0].FeatureId, AppSettings.Instance.APP_VERSION, out versionInfoResponse))
            {
                string error = "Unable to receive content version!";
                AnalyticsService.AppVersionRequest(new AnalyticsService.RequestResultTemplate(false, "1", error));
                FireOnReceive(false, error);
                return;
            }

            var additionalData = new Dictionary<string, object>();
            if (versionInfoResponse != null)
            {
                // Setting the manifest to null makes ResourceManifestReceiver download it again
                // instead of skipping. Clearing the cache drops resources from the old content
                // version.
                if (versionInfoResponse.version != AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId))
                {
                    UnityEngine.Debug.Log("Content version was changed. Clearing all previous cache.");
                    additionalData.Add("Content version changed", "New version = " + versionInfoResponse.version);
                    ResourcesManifestManager.Manifest = null;
                    App.ClearCache(false);
                }

                // Stored only after a successful lookup; its receiveTime is what the constructor's
                // one-hour check reads next time.
                AppSettings.Instance.UserSettings.ContentVersionResponse = appVersionRequestResponse;
            }

            if (appVersionRequestResponse.appUpdate != null)
            {
                additionalData.Add("App update detected", "New version = " + appVersionRequestResponse.appUpdate.version);
                additionalData.Add("Force update", appVersionRequestResponse.appUpdate.forceUpdate);

                // If the user accepts, only the cache is cleared and FireOnReceive is not raised
                // here. If the user declines, the receive completes as a success.
                CoroutinesManager.Async(new ApplicationUpdateService().CheckNewAppVersion(appVersionRequestResponse.appUpdate, () =>
                {
                    UnityEngine.Debug.Log("Application update launched. Clearing all previous cache.");
                    AnalyticsService.AppUpdateUserChoise(true);
                    App.ClearCache(false);
                }, () =>
                {
                    AnalyticsService.AppUpdateUserChoise(false);
                    FireOnReceive(true, string.Empty);
                }));
            }
            else
            {
                FireOnReceive(true, string.Empty);
            }

            // Success analytics carry the version-change and update notes collected above.
            AnalyticsService.AppVersionRequest(new AnalyticsService.RequestResultTemplate(true), additionalData);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            // The request's own error and error type go to analytics, and the error object is
            // passed on as the failure reason.
            AnalyticsService.AppVersionRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            FireOnReceive(false, sender.Error);
        }
    }
}
