using System.Collections.Generic;
using System.Linq;

namespace Dramevio.PreSchool.Model
{
	public class MapTopicModel
	{
		public class AssetSet
		{
			public List<string> wordIds;
		}

		public string Id;
		public string Name;
		public bool IsFree;
		public MapPackageModel Package;
		public List<TopicLesson> Lessons = new List<TopicLesson>();
		public Dictionary<string, AssetSet> AssetSets;
		public List<string> Words = new List<string>();

		public bool IsOwned {
			get {
				return IsFree || Package.Owned;
			}
		}

		public bool IsOrderByTopic {
			get {
				return Package.IsOrderByTopic;
			}
		}

		public bool IsCompleted {
			get {
				return Lessons.Count > 0 && Lessons.All(l => l.isPassed);
			}
		}

		public bool IsUnlocked {
			get {
				int index = Package.TopicsList.IndexOf(this);
				return index <= 0 || Package.TopicsList[index - 1].IsCompleted;
			}
		}

		public int Stars {
			get {
				return Lessons.Count(l => l.isPassed);
			}
		}

		public TopicLesson FindTopicLessonById(string lessonId)
		{
			return Lessons.Find(l => l.Id == lessonId);
		}
	}
}
