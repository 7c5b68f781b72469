/*
 * Logs a received version string and passes it to Callback as an int, using 0 when parsing fails.
 * It then destroys its own GameObject, so it handles a single message whether or not a callback is
 * set.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public class LimLauncherMessageListener : MonoBehaviour
	{
		public Action<int> Callback;

    	public void DidReceiveVersion(string versionStr)
        {
            Debug.Log(nameof(LimLauncherMessageListener) + " " + nameof(DidReceiveVersion) + ": " + versionStr);
            if (Callback != null)
            {
	            var versionCode = 0;
				if (!int.TryParse(versionStr, out versionCode))
				{
					Debug.LogWarning($"{nameof(LimLauncherMessageListener)} failed to parse version to int. Version: {versionStr}");
                }
	            Callback(versionCode);
            }
            Destroy(gameObject);
        }
	}
}
