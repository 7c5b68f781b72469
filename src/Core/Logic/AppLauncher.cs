using System;

namespace Dramevio.PreSchool
{
    public class AppLauncher
    {
        private readonly IAppLauncher _wrapper;
        private readonly string _bundleName;

        public AppLauncher(string bundleName)
        {
            _bundleName = bundleName;

            #if UNITY_EDITOR
                _wrapper = new EditorAppLauncher();
            #else
                _wrapper = new AndroidAppLauncher();
            #endif
        }

        private string FullBundleName
        {
            get { return string.Format(_bundleName, Dramevio.Core.AppSettings.Instance.SPID); }
        }

        public void IsAppInstalled(Action<bool> action)
        {
            _wrapper.IsAppInstalled(FullBundleName, action);
        }

        public void GetAppVersion(Action<int> action)
        {
            _wrapper.GetAppVersion(FullBundleName, action);
        }

        public void IntallAppFromUrl(string url)
        {
            _wrapper.InstallAppFromUrl(url);
        }

        public void OpenAppWithParams(string options)
        {
            _wrapper.OpenAppWithParams(FullBundleName, options);
        }
    }
}
