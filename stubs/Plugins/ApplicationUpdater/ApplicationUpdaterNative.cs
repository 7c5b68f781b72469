// Stand-in for the ApplicationUpdater native plugin: hands a downloaded update (a file, or a .plist URL on iOS) to the
// device's installer; the stand-in has no installer, so it logs what it would install and whether the file is there.
using System.IO;
using UnityEngine;

namespace ApplicationUpdater
{
	public class ApplicationUpdaterNative
	{
		public static readonly ApplicationUpdaterNative Instance = new ApplicationUpdaterNative();

		public void InstallUpdate(string pathOrUrl)
		{
			if (pathOrUrl.Contains("://") || File.Exists(pathOrUrl))
				Debug.Log("ApplicationUpdaterNative: installing update " + pathOrUrl);
			else
				Debug.LogError("ApplicationUpdaterNative: no update file at " + pathOrUrl);
		}
	}
}
