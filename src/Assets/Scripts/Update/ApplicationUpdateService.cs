/*
 * Shows the update dialog for an offered app version, then installs that update in a way chosen by
 * build and platform. The constructor picks one handler. Store builds open the store link; Android
 * and Windows download an installer to a temporary file and launch it; iOS hands a plist link to
 * the native updater; other platforms only log an error. CheckNewAppVersion waits for the user's
 * choice inside a coroutine, then runs the handler with onOk or calls onCancel.
 * CheckDeleteTempUpdateFile removes a leftover download where a temp path is defined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using UnityEngine;
using ApplicationUpdater;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;

public class ApplicationUpdateService
{
    private abstract class UpdateHandler
    {
        public virtual string TempUpdateFilePath
        {
            // Null means the handler keeps no download; File.Exists(null) returns false, so
            // CheckDeleteTempUpdateFile then does nothing.
            get { return null; }
        }

        public abstract IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback);

        protected virtual string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            var url = string.Empty;

            // A relative url such as "/updates/app.apk" gets the media host prepended; absolute
            // urls are kept as given. After trimming, spaces become %20, e.g. "/my app.apk"
            // becomes "/my%20app.apk".
            if (versionInfo.url.StartsWith("/"))
            {
                url += App.Instance.ServerInfo.mediaHost;
            }

            url += versionInfo.url;

            return url.Trim().Replace(" ", "%20");
        }
    }

    private class DefaultUpdateHandler : UpdateHandler
    {
        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            Debug.LogError("No Update available on current platform");
            yield break;
        }
    }

    private class WindowsUpdateHandler : UpdateHandler
    {
        public override string TempUpdateFilePath
        {
            // Spaces are removed from the product name, e.g. "My App" gives
            // persistentDataPath/MyApp.exe.
            get { return Application.persistentDataPath + "/" + Application.productName.Replace(" ", string.Empty) + ".exe"; }
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            App.Instance.WindowManager.CurrentLoadingScreen.Show(LocalizationManager.GetString("talkingPetsUI", "update_application_wnd_additional_info"));

            var url = GetUrl(versionInfo);

            Debug.Log("Loading and Installing update from: " + url);

            // The coroutine waits here until the installer has been downloaded to the temp path.
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
            {
                new UpdateFileReceiver(url, TempUpdateFilePath)
            }, 0.75f, DataLoadingType.None, success =>
            {
                // callback runs whether or not the download succeeded. Only on success is the
                // installer started, and the app quits right after.
                callback();
                if (!success) return;
                ApplicationUpdaterNative.Instance.InstallUpdate(TempUpdateFilePath);
                Application.Quit();
            }));
        }
    }

    private class AndroidUpdateHandler : UpdateHandler
    {
        public override string TempUpdateFilePath
        {
            get { return Application.persistentDataPath + "/talkingpets.apk"; }
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            App.Instance.WindowManager.CurrentLoadingScreen.Show(LocalizationManager.GetString("talkingPetsUI", "update_application_wnd_additional_info"));

            var url = GetUrl(versionInfo);

            Debug.Log("Loading and Installing update from: " + url);

            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
            {
                new UpdateFileReceiver(url, TempUpdateFilePath)
            }, 0.75f, DataLoadingType.None, success =>
            {
                callback();
                if (!success) return;
                // The install starts while this dialog is open, and pressing Ok kills the process
                // rather than quitting normally.
                Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "update_application_wnd_wait_update"), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () => { System.Diagnostics.Process.GetCurrentProcess().Kill(); });
                ApplicationUpdaterNative.Instance.InstallUpdate(TempUpdateFilePath);
            }));
        }
    }

    private class IOsUpdateHandler : UpdateHandler
    {
        protected override string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            var url = base.GetUrl(versionInfo);
            // The .ipa url is rewritten to the matching .plist url, and that url goes straight to
            // InstallUpdate; nothing is downloaded here.
            return url.Replace(".ipa", ".plist");
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            // Unlike the download handlers, callback runs before anything else, so the cache is
            // cleared before the install starts.
            callback();

            var url = GetUrl(versionInfo);

            Debug.Log("Loading and Installing update from: " + url);

            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "update_application_wnd_wait_update"), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () => { Application.Quit(); });

            ApplicationUpdaterNative.Instance.InstallUpdate(url);

            yield break;
        }
    }

    private class StoreUpdateHandler : UpdateHandler
    {
        protected override string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            // Store urls are used exactly as given: no media host prefix, no trimming, no space
            // encoding. This handler never invokes callback, so onOk does not run for store
            // builds.
            return versionInfo.url;
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            Application.OpenURL(GetUrl(versionInfo));

            yield break;
        }
    }

    private UpdateHandler _updateHandler;

    public ApplicationUpdateService()
    {
        // The store flag is checked before the platform, so a store build on any platform opens
        // the store link.
        if (AppConfig.Instance.Store)
        {
            _updateHandler = new StoreUpdateHandler();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            _updateHandler = new AndroidUpdateHandler();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _updateHandler = new IOsUpdateHandler();
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            _updateHandler = new WindowsUpdateHandler();
        }
        else
        {
            _updateHandler = new DefaultUpdateHandler();
        }
    }

    public string TempUpdateFilePath
    {
        get { return _updateHandler.TempUpdateFilePath; }
    }

    public void CheckDeleteTempUpdateFile()
    {
        // With a null path (store, iOS and default handlers) nothing is deleted.
        if (File.Exists(TempUpdateFilePath))
        {
            File.Delete(TempUpdateFilePath);
        }
    }

    public IEnumerator CheckNewAppVersion(AppVersionResponse.VersionInfo versionInfo, Action onOk, Action onCancel)
    {
        // A null versionInfo ends the coroutine at once without calling either callback.
        if (versionInfo != null)
        {
            var cancelled = false;

            // For a forced update the dialog's result is ignored: cancelled stays false, so
            // closing the dialog any way proceeds to the install.
            if (versionInfo.forceUpdate)
            {
                var active = true;
                var updateWindow = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowUpdate, false) as UpdateDialog;
                updateWindow.Init(versionInfo.description, versionInfo.forceUpdate, result => { active = false; });

                // Polls once per frame until the dialog callback clears active.
                while (active)
                {
                    yield return null;
                }
            }
            else
            {
                var active = true;
                var updateWindow = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowUpdate, false) as UpdateDialog;
                updateWindow.Init(versionInfo.description, versionInfo.forceUpdate, result =>
                {
                    // A false result from the dialog means the user declined, which leads to
                    // onCancel below.
                    cancelled = !result;
                    active = false;
                });

                while (active)
                {
                    yield return null;
                }
            }

            if (!cancelled)
            {
                // onOk is handed to the handler, which decides when, or whether, it runs.
                yield return CoroutinesManager.Instance.StartCoroutine(_updateHandler.UpdateApp(versionInfo, onOk));
            }
            else
            {
                onCancel();
            }
        }
    }
}
