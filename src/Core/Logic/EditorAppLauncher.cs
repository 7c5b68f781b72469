/*
 * Editor launcher that only logs each request. It reports every app as installed with version 0,
 * calling any non-null callback at once on the calling thread, and installing or opening does
 * nothing beyond logging.
 */
using System;

namespace Dramevio.PreSchool
{
    public class EditorAppLauncher : IAppLauncher
    {
        public void IsAppInstalled(string pkgNameOrUrl, Action<bool> callback)
        {
            UnityEngine.Debug.LogFormat("IsAppInstalled: {0}", pkgNameOrUrl);
            if (callback != null)
            {
                callback(true);
            }
        }


        public void GetAppVersion(string pkgNameOrUrl, Action<int> callback)
        {
            UnityEngine.Debug.LogFormat("GetAppVersion: {0}", pkgNameOrUrl);
            if (callback != null)
            {
                callback(0);
            }
        }

        public void InstallAppFromUrl(string pkgNameOrUrl)
        {
            UnityEngine.Debug.LogFormat("InstallAppFromUrl: {0}", pkgNameOrUrl);
        }

        public void OpenAppWithParams(string pkgNameOrUrl, string options)
        {
            UnityEngine.Debug.LogFormat("OpenAppWithParams: {0} Params: {1}", pkgNameOrUrl, options);
        }
    }
}
