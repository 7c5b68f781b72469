/*
 * Contract for checking, versioning, installing and opening external apps, where the two queries
 * answer through callbacks.
 */
using System;

namespace Dramevio.PreSchool
{
    public interface IAppLauncher
    {
        void IsAppInstalled(string pkgNameOrUrl, Action<bool> callback);

        void GetAppVersion(string pkgNameOrUrl, Action<int> callback);

        void InstallAppFromUrl(string pkgNameOrUrl);

        void OpenAppWithParams(string pkgNameOrUrl, string options);
    }
}
