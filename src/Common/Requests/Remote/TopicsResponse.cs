
/*
 * Model for the topics part of a sync reply, filled by Json.NET: a required map of topics, each
 * with its timestamp, name, free flag, lessons and asset sets of word ids.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System;
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;


	public class TopicsResponse : DataResponse
	{
		/// <summary>
		/// With Required.Always a reply lacking topics throws during parsing, and SyncRequestHost
		/// turns that into a null result.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, TopicData> topics;

		public class TopicData
		{
			public long timestamp;
			public string name;
			public bool isFree;
			public Dictionary<string, LessonData> lessons;
			public Dictionary<string, AssetSet> assetSets;
		}

		[Serializable]
		public class LessonData
		{
			/// <summary>
			/// The JSON names "name" and "icon" map onto lessonName and lessonIcon.
			/// </summary>
			[JsonProperty("name")]                  public string lessonName;
			[JsonProperty("icon")]                  public string lessonIcon;

			[JsonProperty("minApp")]                public int MinAppVersion { get; set; }
			[JsonProperty("minContentVer")]         public string MinContentVer { get; set; }
			[JsonProperty("minContentSubver")]      public string MinContentSubver { get; set; }

			public int difficulty;
			public int maxPoints;
			public bool enabled;
			public string cutoffScores;
			public string lessonSection;
			public string scriptKey;
			public string intMode;

			[JsonProperty("assetSetId")] public string AssetSetId { get; set; }

			/// <summary>
			/// These three have no JsonProperty name, so they bind by their own names.
			/// </summary>
			public string LessonId { get; set; }
			public string PackageId { get; set; }
			public string CategoryId { get; set; }
		}

		[Serializable]
		public class AssetSet
		{
			public List<string> wordIds;
		}
	}
}
