// Stand-in for Fabric Crashlytics: no crash service here, so the user data and keys go to the log.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void SetDebugMode(bool debugMode) { }
		public static void SetUserIdentifier(string identifier) { Debug.Log("Crashlytics: user " + identifier); }
		public static void SetUserName(string name) { Debug.Log("Crashlytics: user name " + name); }
		public static void SetUserEmail(string email) { Debug.Log("Crashlytics: user email " + email); }
		public static void SetKeyValue(string key, string value) { Debug.Log("Crashlytics: " + key + " = " + value); }
	}
}
