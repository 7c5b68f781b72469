/*
 * Asks the server whether a newer build of a companion app exists. It then either starts an update
 * through ApplicationUpdateService or launches that app directly through a platform-specific
 * AppLauncher, with query parameters built from the current settings. The constructor clears any
 * leftover temporary update file and merges the version request into a SyncRequestHost.
 * ReceiveInternal executes the host, and the success handler chooses between update and launch.
 * The receiver reports success as soon as that choice is made, without waiting for the update
 * coroutine or the launch to finish.
 */
using System;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.PreSchool;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class LimAppVersionReceiver : BaseReceiver
    {
        /// <summary>
        /// Download progress of the request host, or 0 while the host is null.
        /// </summary>
        public override long DownloadedBytes => _syncVersionRequest?.Downloaded ?? 0L;

        private readonly AppVersionRequest _versionInfoRequest;
        private readonly SyncRequestHost _syncVersionRequest;
        private static AppLauncher _launcher;
        
        /// <summary>
        /// Feature id sent with the version request. The launch parameters use a different one,
        /// taken from the first configured feature.
        /// </summary>
        private const int _DRAMEVIO_TALK_FEATURE_ID = 6;

        public LimAppVersionReceiver(int currentLimVersion) : base(true)
        {
            // The temporary update file check runs on every construction, before the version
            // request is created.
            new ApplicationUpdateService().CheckDeleteTempUpdateFile();
            _versionInfoRequest = new AppVersionRequest(currentLimVersion,_DRAMEVIO_TALK_FEATURE_ID);
            _syncVersionRequest = SyncRequestHost.MergeOrCreate(App.Instance.ServerInfo.apiHost,
                Core.AppSettings.Instance.AuthSettings.UserID,
                Core.AppSettings.Instance.SPID,
                Core.AppSettings.Instance.API_VERSION,
                Core.AppSettings.Instance.CLOUDAPP_VERSION
                , _versionInfoRequest);
            _syncVersionRequest.OnResponseSuccess += (o, e) => { OnVersionInfoReceived(); };
            _syncVersionRequest.OnResponseFailure += OnVersionInfoFailed;
        }

        public static AppLauncher Launcher
        {
            get
            {
                // Created lazily once and cached in a static field shared by all instances.
                // Android gets a package-style identifier and other platforms get a URL scheme,
                // each containing a {0} placeholder.
                if (_launcher == null)
                {
                    _launcher = (Application.platform != RuntimePlatform.Android)
                        ? new AppLauncher("qoocotalk{0}://")
                        : new AppLauncher("com.dramevio.qoocotalk{0}");
                }
            
                return _launcher;
            }
        }

        protected override void ReceiveInternal()
        {
            if (_versionInfoRequest == null)
            {
                FireOnReceive(true, string.Empty);
                return;
            }
            
            _syncVersionRequest.Execute();
        }


        private void OnVersionInfoReceived()
        {
            var result = _versionInfoRequest.Result;
            // A successful response without a parsed result is reported as a failure.
            if (result == null)
            {
                FireOnReceive(false, "Unable to receive Lim version!");
                return;
            }
            
            if (result.appUpdate != null)// if there is a new app version, then download it and install it
            {
                ApplicationUpdateService appUpdateService = new ApplicationUpdateService();
                AppVersionResponse.VersionInfo updatePackageInfo = result.appUpdate;
                Action launchLim = () =>
                {
                    OpenLim();
                };
                Action failLim = () =>
                {
                    Debug.Log("Application update launched.");
                    App.Instance.WindowManager.CurrentLoadingScreen.Hide();
                };
                // The update check runs as a coroutine with two callbacks: one opens the app, and
                // the other logs and hides the current loading screen.
                CoroutinesManager.Async(appUpdateService.CheckNewAppVersion(updatePackageInfo,launchLim,failLim));
            }
            else
            {
                OpenLim();
            }

            // Fires right away on both branches, while the update coroutine may still be running.
            FireOnReceive(true, string.Empty);
        }

        private void OnVersionInfoFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        private void OpenLim()
        {
            // The launch mode is fixed to managerDashboard. The remaining values are the first
            // feature's id, the user's language, the user id, SPID and the cloud app version.
            var launchParams = string.Format("?launchMode={0}&featureId={1}&targetLang={2}&userId={3}&isStandalone=true&spid={4}&v={5}",
                "managerDashboard",
                Core.AppSettings.Instance.Features[0].FeatureId,
                Core.AppSettings.Instance.UserSettings.Language,
                Core.AppSettings.Instance.AuthSettings.UserID,
                Core.AppSettings.Instance.SPID,
                Core.AppSettings.Instance.CLOUDAPP_VERSION
                );
            
            Debug.Log( $"Lim Launch Params = {launchParams}");
            
            Launcher.OpenAppWithParams(launchParams);
        }
    }
}
