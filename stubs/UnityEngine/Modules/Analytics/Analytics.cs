// Stand-in for UnityEngine.Analytics.Analytics (Unity engine): Unity Analytics; events are logged, never sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled { get; set; } = true;
		public static bool deviceStatsEnabled { get; set; }
		public static bool limitUserTracking { get; set; }

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled)
				return AnalyticsResult.AnalyticsDisabled;
			if (string.IsNullOrEmpty(customEventName))
				return AnalyticsResult.InvalidData;
			Log("CustomEvent " + customEventName + Describe(eventData));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserId(string userId)
		{
			Log("SetUserId " + userId);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserGender(Gender gender)
		{
			Log("SetUserGender " + gender);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			Log("SetUserBirthYear " + birthYear);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }

		internal static void Log(string message)
		{
			Debug.Log("[Unity Analytics] " + message);
		}

		internal static string Describe(IDictionary<string, object> eventData)
		{
			if (eventData == null || eventData.Count == 0)
				return "";
			var parts = new List<string>();
			foreach (KeyValuePair<string, object> pair in eventData)
				parts.Add(pair.Key + "=" + pair.Value);
			return " {" + string.Join(", ", parts) + "}";
		}
	}

	public enum AnalyticsResult
	{
		Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5,
		InvalidData = 6, UnsupportedPlatform = 7
	}

	public enum Gender { Male = 0, Female = 1, Unknown = 2 }
}
