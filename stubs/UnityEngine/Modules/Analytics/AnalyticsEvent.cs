// Stand-in for UnityEngine.Analytics.AnalyticsEvent (Unity engine): standard analytics events, logged as custom events
// with Unity's standard names.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class AnalyticsEvent
	{
		public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
		{
			return Analytics.CustomEvent(eventName, eventData);
		}

		public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null)
		{
			return Send("level_start", "level_name", levelName, eventData);
		}

		public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null)
		{
			return Send("level_complete", "level_name", levelName, eventData);
		}

		public static AnalyticsResult LevelFail(string levelName, IDictionary<string, object> eventData = null)
		{
			return Send("level_fail", "level_name", levelName, eventData);
		}

		public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> eventData = null)
		{
			return Send("level_quit", "level_name", levelName, eventData);
		}

		public static AnalyticsResult SocialShare(string shareType, SocialNetwork socialNetwork, string senderId = null, string recipientId = null, IDictionary<string, object> eventData = null)
		{
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			data["share_type"] = shareType;
			data["social_network"] = socialNetwork.ToString();
			if (senderId != null)
				data["sender_id"] = senderId;
			if (recipientId != null)
				data["recipient_id"] = recipientId;
			return Analytics.CustomEvent("social_share", data);
		}

		private static AnalyticsResult Send(string name, string key, object value, IDictionary<string, object> eventData)
		{
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			data[key] = value;
			return Analytics.CustomEvent(name, data);
		}
	}

	public enum SocialNetwork
	{
		None = 0, Facebook = 1, Twitter = 2, Instagram = 3, GooglePlus = 4, Pinterest = 5, WeChat = 6, SinaWeibo = 7,
		TencentWeibo = 8, QQ = 9, Zhihu = 10, VK = 11, OK_ru = 12
	}
}
