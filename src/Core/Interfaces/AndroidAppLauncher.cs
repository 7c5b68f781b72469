/*
 * Bridges app-launch requests to a native Android Java class through JNI. The install and version
 * queries are posted to the Android UI thread through the current Unity activity, and they report
 * back through the callback on that thread. Installing from a URL and opening an app call the Java
 * class directly on the calling thread. Each call opens and disposes its own Java class handle.
 */
using System;
using Debug = UnityEngine.Debug;

namespace Dramevio.PreSchool
{
    public class AndroidAppLauncher : IAppLauncher
    {
        private const string ClassName = "com.dramevio.applauncher.ApplicationLauncher";
        private const string IntentBaseStr = "com.dramevio.RUN_LIM_LESSON_{0}";

        public void IsAppInstalled(string pkgNameOrUrl, Action<bool> callback)
        {
            RunOnUiThread(() =>
            {
                using (var cls = new UnityEngine.AndroidJavaClass(ClassName))
                {
                    bool isInstalled = cls.CallStatic<bool>("isApplicationInstalled", pkgNameOrUrl);

                    // A null callback is allowed; the query still runs.
                    if (callback != null)
                    {
                        callback(isInstalled);
                    }
                }
            });
        }

        public void GetAppVersion(string pkgNameOrUrl, Action<int> callback)
        {
            RunOnUiThread(() =>
            {
                using (var cls = new UnityEngine.AndroidJavaClass(ClassName))
                {
                    int appVersion = cls.CallStatic<int>("getApplicationVersionCode", pkgNameOrUrl);
                    Debug.LogFormat("Version Name {0}", appVersion);
                    if (callback != null)
                    {
                        callback(appVersion);
                    }
                }
            });
        }

        public void InstallAppFromUrl(string pkgNameOrUrl)
        {
            using (var cls = new UnityEngine.AndroidJavaClass(ClassName))
            {
                cls.CallStatic("installApplicationFromUrl", pkgNameOrUrl);
            }
        }

        public void OpenAppWithParams(string pkgNameOrUrl, string options)
        {
            using (var cls = new UnityEngine.AndroidJavaClass(ClassName))
            {
                // The intent action is the IntentBaseStr pattern with the current SPID placed in
                // {0}, and options go to the Java side as a second argument.
                string intentStr = string.Format(IntentBaseStr, Core.AppSettings.Instance.SPID);
                Debug.Log("Intent: " + intentStr);
                cls.CallStatic("openApplicationWithIntent", intentStr, options);
            }
        }

        private void RunOnUiThread(UnityEngine.AndroidJavaRunnable runnable)
        {
            // runOnUiThread is called on the current activity taken from UnityPlayer, so the
            // runnable runs later on Android's UI thread rather than inline.
            UnityEngine.AndroidJavaClass cls = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
            UnityEngine.AndroidJavaObject activity = cls.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
            activity.Call("runOnUiThread", runnable);
        }
    }
}
