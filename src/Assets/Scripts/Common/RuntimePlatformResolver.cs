/*
 * Reports the platform name; in the editor it is always "Android".
 */
namespace Dramevio.Core
{
    using UnityEngine;
    public static class RuntimePlatformResolver
    {
        public static string RuntimePlatform()
        {
            string platformName = null;
            if (Application.isEditor)
            {
                platformName = UnityEngine.RuntimePlatform.Android.ToString();
            }
            else
            {
                platformName = Application.platform.ToString();
            }
            return platformName;
        }
    }
}
