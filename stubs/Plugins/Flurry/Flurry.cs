// Stand-in for the Flurry analytics SDK: no service here, so the session, user data and events go to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
	public enum LogLevel
	{
		Verbose,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
	}

	public enum UserGender
	{
		Male,
		Female,
		Unspecified,
	}

	public class Flurry : MonoSingleton<Flurry>
	{
		private static void Log(string text)
		{
			UnityEngine.Debug.Log("Flurry: " + text);
		}

		private static string Text(Dictionary<string, string> parameters)
		{
			return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		}

		public void StartSession(string androidApiKey, string iosApiKey) { Log("session started"); }
		public void SetLogLevel(LogLevel level) { }
		public void LogAppVersion(string version) { Log("app version " + version); }
		public void LogUserID(string id) { Log("user " + id); }
		public void LogUserAge(int age) { Log("user age " + age); }
		public void LogUserGender(UserGender gender) { Log("user gender " + gender); }
		public void LogEvent(string eventName) { Log("event " + eventName); }
		public void LogEvent(string eventName, Dictionary<string, string> parameters) { Log("event " + eventName + Text(parameters)); }
		public void BeginLogEvent(string eventName, Dictionary<string, string> parameters) { Log("timed event begins " + eventName + Text(parameters)); }
		public void EndLogEvent(string eventName, Dictionary<string, string> parameters) { Log("timed event ends " + eventName + Text(parameters)); }
	}
}
