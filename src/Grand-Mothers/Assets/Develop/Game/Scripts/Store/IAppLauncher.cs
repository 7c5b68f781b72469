using System;


namespace Dramevio.PreSchol
{
    /// <summary>
    /// Results come back through callbacks rather than return values, so an implementation can
    /// answer later. Every member takes a package name or a URL.
    /// </summary>
    public interface IAppLauncher
    {
        /// <summary>
        /// Check if app with specific package name or url is installed.
        /// Callback will be called with appropriate result.
        /// </summary>
        void IsAppInstalled(string pkgNameOrUrl, Action<bool> callback);

        /// <summary>
        /// Gets app version code.
        /// Callback will be called with appropriate result.
        /// </summary>
        /// <param name="pkgNameOrUrl">the package name or url of the checked application.</param>
        /// <param name="callback">the method that gets a parameter with the application version int code.</param>
        void GetAppVersion(string pkgNameOrUrl, Action<int> callback);

        /// <summary>
        /// Installs app with specific url.
        /// </summary>
        void InstallAppFromUrl(string pkgNameOrUrl);

        /// <summary>
        /// Open another installed app and pass some params to it from this app.
        /// Force-close this app is optional.
        /// </summary>
        void OpenAppWithParams(string pkgNameOrUrl, string options);
    }
}
