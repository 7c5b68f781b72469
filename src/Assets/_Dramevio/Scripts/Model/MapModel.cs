/*
 * Builds an in-memory tree of categories, packages, topics and lessons from server responses, plus
 * a word dictionary keyed by word id, and answers lookups over it. ParseMapModelResponses fills
 * the tree in a fixed order: categories and packages first, which also creates bare topics and
 * lessons; then topic data fills in lesson details and asset sets on those existing objects; then
 * words. User state is layered on later: ownership and expiry from ParseOwnedPackages, start dates
 * and passed flags from ParseLearningProgress, and ClearUserSpecificData resets them. Lookups walk
 * the tree depth-first in list order and return the first match, or null when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Core;
using Dramevio.Common.Requests.Remote;
using Newtonsoft.Json;
using Dramevio.Common.Localization;

namespace Dramevio.PreSchool.Model
{
	public class MapModel
	{
		/// <summary>
		/// The order of this list, and of each nested list, sets the global order used by
		/// GetPackage(int), GetNextTopic and FirstUncompletedTopicIndex.
		/// </summary>
		public List<MapCategoryModel> CategoriesList = new List<MapCategoryModel>();

		/// <summary>
		/// Gains one id for every package model attached to a category, so its count equals the
		/// number of package models. ParseOwnedPackages relies on this when it walks packages by
		/// index.
		/// </summary>
		public List<string> PackagesList = new List<string>();

		/// <summary>
		/// Keyed by word id; ParseWords replaces an existing entry rather than adding a second one.
		/// </summary>
		public Dictionary<string, WordInfo> WordsList = new Dictionary<string, WordInfo>();

		/// <summary>
		/// Replaced as a whole by ParseVocabularyRepetition, not merged.
		/// </summary>
		public RepetitionVocabularyByFeatureResponse RepetitionVocabularyResponse = new RepetitionVocabularyByFeatureResponse();

		/// <summary>
		/// Used by ParseWords when a word has no SFXAudio.
		/// </summary>
		private const string _DEFAULT_SFX_SOUND = "/lessonData/common/audios/mp3/SFXDefaultWin.mp3";

		#region Public

		public int GetPackagesCount {
			get {
				return PackagesList.Count;
			}
		}

		/// <summary>
		/// Concatenates each category's result in CategoriesList order.
		/// </summary>
		public List<string> GetOwnedPackagesList()
		{
			List<string> list = new List<string>();
			foreach (MapCategoryModel category in CategoriesList)
			{
				list.AddRange(category.GetOwnedPackagesList());
			}
			return list;
		}

		/// <summary>
		/// Linear search across all categories. The first package with a matching id wins.
		/// </summary>
		public MapPackageModel GetPackage(string packageId) {
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					if (package.Id == packageId) {
						return package;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The index counts packages across all categories as one flat sequence. With two packages
		/// in the first category and three in the second, index 2 is the second category's first
		/// package. A negative index or one past the end returns null.
		/// </summary>
		public MapPackageModel GetPackage(int packageIndex) {
			int index = 0;
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					if (packageIndex == index++) {
						return package;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the package that holds the first topic with this id, or null.
		/// </summary>
		public MapPackageModel GetPackageByTopic(string topicId)
		{
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						if (topic.Id == topicId) {
							return package;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// In a store build, the hla app option together with an existing IAP entry makes the
		/// package visible before any visibility setting is checked. Otherwise, VisibleForOldUsers
		/// hides the package from new users, and VisibleForOwnedUsers hides it unless the package
		/// model is owned.
		/// </summary>
		public bool PackageVisible(string packageID)
		{
			if (AppConfig.Instance.Store) {
				if (AppSettings.Instance.UserSettings.ContentVersionResponse.appOptions.hla && IAPManager.IsIAPExists(packageID)) 
					return true;
			}
			AppConfig.PackageVisibilitySettings.PackageVisibilitySetting packVisibility = AppConfig.Instance.GetPackageVisibilitySettings(packageID, null);

			if (packVisibility.Visibility == AppConfig.PackageVisibility.VisibleForOldUsers &&
				AppSettings.Instance.UserProfile.IsNewUser)
			return false;

			if (AppConfig.Instance.GetPackageVisibilitySettings(packageID, null).Visibility == AppConfig.PackageVisibility.VisibleForOwnedUsers
			   && !GetPackage(packageID).Owned)
				return false;
			
			return true;
		}

		public MapTopicModel GetTopic(string topicId)
		{
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						if (topic.Id == topicId) {
							return topic;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches lessons of every topic, so a lesson id shared by two topics resolves to the
		/// first in tree order.
		/// </summary>
		public MapTopicModel GetTopicByLessonId(string lessonId) {
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						foreach (TopicLesson lesson in topic.Lessons)
						{
							if (lesson.Id == lessonId) {
								return topic;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the next topic in the same package. After a package's last topic, it returns the
		/// first topic of the next package, and this crosses into the next category after a
		/// category's last package. It looks only one package ahead: if that package has no topics,
		/// the result is null rather than a later topic. The last topic overall and unknown ids
		/// also give null.
		/// </summary>
		public MapTopicModel GetNextTopic(string topicId) {
			for (int i = 0; i < CategoriesList.Count; i++) {
				MapCategoryModel category = CategoriesList[i];
				// Only the immediately following category is considered, and only if it has at
				// least one package.
				MapCategoryModel firstCategoryLater = null;
				if (i < CategoriesList.Count - 1) {
					firstCategoryLater = CategoriesList[i + 1];
				}

				for (int j = 0; j < category.PackagesList.Count; j++) {
					MapPackageModel package = category.PackagesList[j];
					MapPackageModel firstPackageLater = null;
					if (j < category.PackagesList.Count - 1) {
						firstPackageLater = category.PackagesList[j + 1];
					} else if (firstCategoryLater != null && firstCategoryLater.PackagesList.Count > 0) {
						firstPackageLater = firstCategoryLater.PackagesList[0];
					}

					for (int n = 0; n < package.TopicsList.Count; n++) {
						MapTopicModel topic = package.TopicsList[n];
						if (topic.Id == topicId) {
							if (n < package.TopicsList.Count - 1) {
								return package.TopicsList[n + 1];
							}
							if (firstPackageLater != null && firstPackageLater.TopicsList.Count > 0) { // переходим в следующий пакет
								return firstPackageLater.TopicsList[0];
							}
							return null;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as GetNextTopic, but it never leaves the package, so the last topic of a
		/// package gives null.
		/// </summary>
		public MapTopicModel GetNextTopicInPackage(string topicId) {
			for (int i = 0; i < CategoriesList.Count; i++) {
				MapCategoryModel category = CategoriesList[i];

				for (int j = 0; j < category.PackagesList.Count; j++) {
					MapPackageModel package = category.PackagesList[j];

					for (int n = 0; n < package.TopicsList.Count; n++) {
						MapTopicModel topic = package.TopicsList[n];
						if (topic.Id == topicId) {
							if (n < package.TopicsList.Count - 1) {
								return package.TopicsList[n + 1];
							}
							return null;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns lesson ids in lesson order. An unknown topic gives null, while a known topic
		/// with no lessons gives an empty list.
		/// </summary>
		public List<string> GetLessonsForTopic(string topicId) {
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						if (topic.Id == topicId) {
							return topic.Lessons.Select(lesson => {
								return lesson.Id;
							}).ToList();
						}
					}
				}
			}
			return null;
		}

		public TopicLesson GetLesson(string lessonId) {
			foreach (MapCategoryModel category in CategoriesList)
			{
				foreach (MapPackageModel package in category.PackagesList)
				{
					foreach (MapTopicModel topic in package.TopicsList)
					{
						foreach (TopicLesson lesson in topic.Lessons)
						{
							if (lesson.Id == lessonId) {
								return lesson;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Lazy iterator. Parsing that adds to these lists while a caller is still enumerating
		/// makes List enumeration throw InvalidOperationException.
		/// </summary>
		public IEnumerable<TopicLesson> GetLessons()
		{
			foreach (MapCategoryModel category in CategoriesList)
			{
				foreach (MapPackageModel package in category.PackagesList)
				{
					foreach (MapTopicModel topic in package.TopicsList)
					{
						foreach (TopicLesson lesson in topic.Lessons)
						{
							yield return lesson;
						}
					}
				}
			}
		}

		/// <summary>
		/// An unknown lesson id gives an empty list. A found lesson's AssetSetId must be a key in
		/// its topic's AssetSets, which ParseTopics fills, or the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		public List<string> GetWordsForLesson(string lessonId) {
			List<string> list = new List<string>();
			foreach (MapCategoryModel category in CategoriesList)
			{
				foreach (MapPackageModel package in category.PackagesList)
				{
					foreach (MapTopicModel topic in package.TopicsList)
					{
						foreach (TopicLesson lesson in topic.Lessons)
						{
							if (lesson.Id == lessonId)
							{
								list.AddRange(topic.AssetSets[lesson.AssetSetId].wordIds);
								return list;
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Packages not ordered by topic unlock every lesson of the topic. Ordered packages split
		/// by days unlock 8 lessons per day since the start date, minus 40 for every earlier topic
		/// in the package, and never fewer than 8. Ordered packages not split by days return
		/// int.MaxValue, meaning no limit.
		/// </summary>
		public int GetNumOfLessonsThatCanBeUnlocked(MapPackageModel package, MapTopicModel topic)
		{
			if (!topic.IsOrderByTopic)
				return topic.Lessons.Count;
			
			if (AppConfig.Instance.GetPackageSettings(package.Id).SplitByDays)
			{
				int lessonsForDay = 8;
				// LastServerTime is milliseconds since the Unix epoch. The sum has Unspecified
				// kind, which ToLocalTime treats as UTC, and Date drops the time of day.
				DateTime today = (new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(Blocker.ProgressBlocker.Instance.LastServerTime)).ToLocalTime().Date;
				DateTime startDate = package.StartLearningDate.ToLocalTime().Date;
				// A start date that was never set, such as default(DateTime), is treated as today,
				// so the count starts at day one.
				if (startDate.Year < 2000)
					startDate = today;
				
				// Today itself counts as a day. A start three days ago gives (3 + 1) * 8 = 32; for
				// the topic at index 1 that is 32 - 40 = -8, raised to 8 by the next line.
				int lessonAbleToUnlock = ((today - startDate).Days + 1) * lessonsForDay ;
				int delta = lessonAbleToUnlock - (package.TopicsList.IndexOf(topic) * 40);
				delta = Mathf.Max(delta, lessonsForDay);
				return delta ;
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Topics unlock only in ordered packages split by days: an unowned package gets one topic,
		/// an owned one gets one more every five days. Any other package returns its full topic
		/// count. The package id must exist, because the result of GetPackage is read without a
		/// null check.
		/// </summary>
		public int GetNumOfTopicThatCanBeUnlocked(string packageID)
		{
			var mapPackage = GetPackage(packageID);
			// The two ifs nest without braces, so the final return covers both the unordered case
			// and the not-split case.
			if (mapPackage.IsOrderByTopic)
			if (AppConfig.Instance.GetPackageSettings(packageID).SplitByDays)
			{
				if (mapPackage.Owned)
				{
					DateTime today = (new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(Blocker.ProgressBlocker.Instance.LastServerTime)).ToLocalTime().Date;
					DateTime startDate = mapPackage.StartLearningDate.ToLocalTime().Date;
					if (startDate.Year < 2000)
						startDate = today;
					int delta = (today - startDate).Days;
					// Integer division: 12 days since the start gives 12 / 5 + 1 = 3 topics.
					return delta / 5 + 1;
				}
				else return 1;
			}
			return mapPackage.TopicsList.Count;
		}

		/// <summary>
		/// Returns a 1-based position counted across the whole tree. When every topic is completed
		/// it returns the total topic count, the same value as when only the last topic is open. An
		/// empty tree returns 0.
		/// </summary>
		public int FirstUncompletedTopicIndex()
		{
			int index = 0;
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						index++;
						if (!topic.IsCompleted) {
							return index; 
						}
					}
				}
			}

			return index;
		}

		/// <summary>
		/// Unlike FirstUncompletedTopicIndex, this index is 0-based. Both an unknown package and a
		/// fully completed package return -1.
		/// </summary>
		public int FirstUncompletedTopicIndexInPackage(string packageId)
		{
			MapPackageModel package = GetPackage(packageId);
			int indexInPackage = -1;

			if (package != null) {
				foreach (MapTopicModel topic in package.TopicsList) {
					indexInPackage++;
					if (!topic.IsCompleted) {
						return indexInPackage; 
					}
				}
			}

			return -1;
		}

		public int CompletedTopicsCount() 
		{
			int count = 0;
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						if (topic.IsCompleted)
							count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// The order matters: ParseTopics finds topics through GetTopic, so it only affects topics
		/// created by ParseCategoriesPackages, and ParseWords is independent of both.
		/// </summary>
		public void ParseMapModelResponses(CategoriesResponse categoriesResponse, PackagesResponse packagesResponse, TopicsResponse topicsResponse, WordsResponse wordsResponse) {
			ParseCategoriesPackages(categoriesResponse, packagesResponse);
			ParseTopics(topicsResponse);
			ParseWords(wordsResponse);
		}

		/// <summary>
		/// Categories come only from the en_US entry, and packages only from the entry of the first
		/// configured feature. A package is attached when its category lists its id, but packages
		/// attach in the order of the packages dictionary, not the category's own list. Nothing is
		/// cleared first, so a second call appends duplicate categories and packages.
		/// </summary>
		public void ParseCategoriesPackages(CategoriesResponse catData, PackagesResponse pacData) {
			foreach (KeyValuePair<string, CategoriesResponse.CategoryData> category in catData.categoriesByFeatures["en_US"].categories) {
				MapCategoryModel categoryModel = new MapCategoryModel() {
					Id = category.Key,
					Name = category.Value.name
				};
				CategoriesList.Add(categoryModel);

				// Looked up once per category, so every category filters the same package
				// dictionary.
				var packages = pacData.packagesByFeatures[AppSettings.Instance.Features[0].FeatureId.ToString()];
				foreach (KeyValuePair<string, PackagesResponse.PackageData> package in packages) {
					if (category.Value.packages.Contains(package.Key)) {
						PackagesList.Add(package.Key);
						MapPackageModel packageModel = new MapPackageModel() {
							Id = package.Key,
							Name = package.Value.name
						};
						categoryModel.PackagesList.Add(packageModel);

						foreach (string topicId in package.Value.topicIds) {
							// Every id in topicIds must be a key in topics, otherwise the indexer
							// throws KeyNotFoundException.
							PackagesResponse.PackageData.Topic packageTopic = package.Value.topics[topicId];

							MapTopicModel topicModel = new MapTopicModel() {
								Id = topicId,
								Name = packageTopic.name,
								IsFree = packageTopic.isFree,
								Package = packageModel,
								Lessons = new List<TopicLesson>()
							};

							foreach (string lesson in packageTopic.lessons)
							{
								var lessonData = new TopicLesson()
								{
									Id = lesson
								};
								topicModel.Lessons.Add(lessonData);
							}
							packageModel.TopicsList.Add(topicModel);
						}
					}
				}
			}
		}

		/// <summary>
		/// Topics missing from the tree, and lessons missing from a topic, are skipped silently.
		/// Each topic's Words collects the distinct word ids from all of its asset sets.
		/// </summary>
		public void ParseTopics(TopicsResponse response) {
			foreach (KeyValuePair<string, TopicsResponse.TopicData> topic in response.topics) {
				MapTopicModel topicModel = GetTopic(topic.Key);
				if (topicModel != null) {
					topicModel.IsFree = topic.Value.isFree;

					foreach (KeyValuePair<string, TopicsResponse.LessonData> lesson in topic.Value.lessons) {
						TopicLesson topicLesson = topicModel.Lessons.Find((TopicLesson t) => {
							return t.Id == lesson.Key;
						});

						if (topicLesson != null) {
							topicLesson.CutoffScores = lesson.Value.cutoffScores;
							topicLesson.Difficulty = lesson.Value.difficulty;
							topicLesson.IntModeDescription = lesson.Value.lessonName;
							topicLesson.IntMode = lesson.Value.intMode;
							topicLesson.AssetSetId = lesson.Value.AssetSetId;
							topicLesson.Icon = lesson.Value.lessonIcon;
						}
					}

					foreach (KeyValuePair<string, TopicsResponse.AssetSet> assetSet in topic.Value.assetSets) {
						MapTopicModel.AssetSet set = new MapTopicModel.AssetSet {
							wordIds = new List<string>()
						};
						set.wordIds.AddRange(assetSet.Value.wordIds);
						if (topicModel.AssetSets == null) {
							topicModel.AssetSets = new Dictionary<string, MapTopicModel.AssetSet>();
						}
						// An asset set already present, for example from an earlier call, keeps
						// its first word list. Its words are still merged into Words below.
						if (!topicModel.AssetSets.ContainsKey(assetSet.Key)) {
							topicModel.AssetSets.Add(assetSet.Key, set);
						}

						foreach (string wordId in assetSet.Value.wordIds) {
							if (!topicModel.Words.Contains(wordId)) {
								topicModel.Words.Add(wordId);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A word with empty ASR grammar is logged as an error but still stored.
		/// </summary>
		public void ParseWords(WordsResponse response) {
			foreach (KeyValuePair<string, WordsResponse.Word> word in response.Words) {
				if (string.IsNullOrEmpty(word.Value.ASRGrammar)) {
					Debug.LogError("Empty ASRgrammar for " + word.Key);
				}

				WordInfo wordInfo = new WordInfo();
				// An empty WordType defaults to Noun. Enum.Parse is case-sensitive and throws
				// ArgumentException for a name that WordType does not define.
				if (string.IsNullOrEmpty(word.Value.WordType))
					wordInfo.WordType = WordType.Noun;
				else
					wordInfo.WordType = (WordType)Enum.Parse(typeof(WordType), word.Value.WordType);
				wordInfo.Title = word.Value.English;
				wordInfo.ASRGrammar = word.Value.ASRGrammar;
				wordInfo.timestamp = word.Value.timestamp;
				wordInfo.Image = word.Value.Image;
				wordInfo.Subtitles = !string.IsNullOrEmpty(word.Value.Subtitles) ? word.Value.Subtitles : null;
				// The default is written back into the response object as well as copied into
				// WordInfo below.
				if (string.IsNullOrEmpty(word.Value.SFXAudio))
					word.Value.SFXAudio = _DEFAULT_SFX_SOUND;
				wordInfo.WordSound = word.Value.Audio;
				wordInfo.WordSuccessSound = word.Value.SFXAudio;

				if (WordsList.ContainsKey(word.Key)) {
					WordsList[word.Key] = wordInfo;
				}
				else {
					WordsList.Add(word.Key, wordInfo);
				}
			}
		}

		/// <summary>
		/// A null ownership map leaves all package state untouched. Otherwise every package is
		/// first reset to unowned and ordered, with topicLimit -1, so packages absent from the
		/// response lose earlier ownership. DaysLeft is not reset in that pass; only packages
		/// listed in the response get it rewritten.
		/// </summary>
		public void ParseOwnedPackages(OwnedPackagesResponse response) {
			if (response.ownedPackages == null) {
				return;
			}
			for (int i = 0; i < GetPackagesCount; i++) {
				MapPackageModel package = GetPackage(i);
				package.OrderByTopic = 1;
				package.Owned = false;
				package.topicLimit = -1;
			}

			// Ids that match no package model are ignored.
			foreach (KeyValuePair<string, OwnedPackagesResponse.PackageOwnershipData> package in response.ownedPackages) {
				MapPackageModel mapPackage = GetPackage(package.Key);
				if (mapPackage != null) {
					mapPackage.OrderByTopic = package.Value.orderByTopic;
					mapPackage.topicLimit = package.Value.topicLimit;
					long expiresTimestamp = package.Value.expires;
					// not expired
					if (expiresTimestamp == -1) {
						mapPackage.Owned = true;
						mapPackage.DaysLeft = -1;
					}
					// expired
					else if (expiresTimestamp < response.serverTime) {
						mapPackage.Owned = false;
						mapPackage.DaysLeft = -1;
					}
					// time limited
					else {
						mapPackage.Owned = true;
						TimeSpan ts = TimeSpan.FromMilliseconds(expiresTimestamp - response.serverTime);
						// Whole days only: 36 hours remaining gives a DaysLeft of 1.
						mapPackage.DaysLeft = ts.Days;
					}
				}
			}

			// Both logs produce output only when AppConfig debug is on.
			LogTopicsOwnership();
			LogLessonsIds();
		}

		/// <summary>
		/// A missing or zero start timestamp makes the package start at the response's server time.
		/// Passed flags are pooled by lesson id across all packages, so a later package entry
		/// overwrites an earlier one for the same id. Lessons absent from the response keep their
		/// current isPassed.
		/// </summary>
		public void ParseLearningProgress(LearningProgressResponse response) {
			if (response.learningProgress == null) {
				return;
			}

			var passedLessons = new Dictionary<string, bool>();

			foreach (KeyValuePair<string, LearningProgressResponse.PackageProgress> package in response.learningProgress)
			{
				MapPackageModel packageModel = this.GetPackage(package.Key);
				if (package.Value != null && package.Value.startTimestamp != 0)
				{
					if (packageModel != null)
						packageModel.StartLearningDate = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(package.Value.startTimestamp);
				} else {
					if (packageModel != null)
						packageModel.StartLearningDate = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(response.serverTime);
				}
				if (package.Value != null && package.Value.lessons != null)
				{
					foreach (var lessonIdEntry in package.Value.lessons)
					{
						// Only the first comma-separated field counts: "3,..." marks the lesson
						// passed and "0,..." does not. int.Parse throws FormatException on a
						// non-numeric field.
						var passedLesson = lessonIdEntry.Value.Split(',')[0];
						passedLessons[lessonIdEntry.Key] = int.Parse(passedLesson) > 0;
					}
				}
			}

			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					foreach (MapTopicModel topic in package.TopicsList) {
						if ( topic.Lessons != null && topic.Lessons.Count > 0 ) {
							foreach (TopicLesson lesson in topic.Lessons) {
								if (passedLessons.ContainsKey(lesson.Id)) {
									lesson.isPassed = passedLessons[lesson.Id];
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the reference itself; later changes to the response object are visible through
		/// the model.
		/// </summary>
		public void ParseVocabularyRepetition(RepetitionVocabularyByFeatureResponse response) {
			RepetitionVocabularyResponse = response;
		}

		/// <summary>
		/// Resets package and lesson state to the same values the field initializers use, while
		/// keeping the tree and the word dictionary, so a different user can be loaded without
		/// reparsing content.
		/// </summary>
		public void ClearUserSpecificData() {
			foreach (MapCategoryModel category in CategoriesList) {
				foreach (MapPackageModel package in category.PackagesList) {
					package.Owned = false;
					package.DaysLeft = -1;
					package.StartLearningDate = default(DateTime);
					package.OrderByTopic = 1;
					package.topicLimit = -1;
					foreach (MapTopicModel topic in package.TopicsList) {
						foreach (TopicLesson lesson in topic.Lessons) {
							lesson.isPassed = false;
							lesson.isOutroResultsExists = false;
						}
					}
				}
			}
		}

		#endregion

		#region Logs

		/// <summary>
		/// Builds one string with Unity rich-text color tags and logs it once. A free topic is
		/// shown as FREE even when its package is owned, and numbering is 1-based.
		/// </summary>
		public void LogTopicsOwnership() {
			bool availableLog = AppConfig.Instance.Debug;
			if (availableLog) {
				string info = "<color=red>CATEGORIES info</color>\n";
				foreach (MapCategoryModel category in CategoriesList) {
					info += "Category " + (CategoriesList.IndexOf(category) + 1) + ": " + LocalizationManager.GetString("navigation", "categoryName" + category.Id) + " CategoryId: " + category.Id + "\n";
					foreach (MapPackageModel package in category.PackagesList) {
						info += "Package " + (category.PackagesList.IndexOf(package) + 1) + ": '" + LocalizationManager.GetString("navigation", "packageName" + package.Id) + "'. PackageId: " + package.Id + "\n";
						foreach (MapTopicModel topic in package.TopicsList) {
							string ownership = " NOT owned.";
							string colorText = "<color=red>";
							if (topic.IsFree) {
								ownership = " FREE.";
								colorText = "<color=yellow>";
							}
							else if (topic.Package.Owned) {
								ownership = " OWNED.";
								colorText = "<color=green>";
							}
							info += colorText + 
									"  mapTopic " + (package.TopicsList.IndexOf(topic) + 1) + ": " + LocalizationManager.GetString("packages", "topicName" + topic.Id) + 
									ownership + " TopicId: " + topic.Id + "</color>\n";
						}
					}
					info += "\n";
				}
				Debug.Log(info);
			}
		}
		/// <summary>
		/// Same report as LogTopicsOwnership, with each topic's lesson ids and lesson names
		/// appended.
		/// </summary>
		public void LogLessonsIds() {
			bool availableLog = AppConfig.Instance.Debug;
			if (availableLog) {
				string info = "<color=red>Lessons info</color>\n";
				foreach (MapCategoryModel category in CategoriesList) {
					info += "Category " + (CategoriesList.IndexOf(category) + 1) + ": " + LocalizationManager.GetString("navigation", "categoryName" + category.Id) + " CategoryId: " + category.Id + "\n";
					foreach (MapPackageModel package in category.PackagesList) {
						info += "Package " + (category.PackagesList.IndexOf(package) + 1) + ": '" + LocalizationManager.GetString("navigation", "packageName" + package.Id) + "'. PackageId: " + package.Id + "\n";
						foreach (MapTopicModel topic in package.TopicsList) {
							string ownership = " NOT owned.";
							string colorText = "<color=red>";
							if (topic.IsFree) {
								ownership = " FREE.";
								colorText = "<color=yellow>";
							}
							else if (topic.Package.Owned) {
								ownership = " OWNED.";
								colorText = "<color=green>";
							}
							string lessons = "Lessons:\n";
							foreach(var lesson in topic.Lessons)
							{
								lessons += lesson.Id + ": " + lesson.IntModeDescription + "\n";
							}
							info += colorText + 
									"  mapTopic " + (package.TopicsList.IndexOf(topic) + 1) + ": " + LocalizationManager.GetString("packages", "topicName" + topic.Id) + 
									ownership + " TopicId: " + topic.Id + "</color>\n" +
								lessons;
						}
					}
					info += "\n";
				}
				Debug.Log(info);
			}
		}
		#endregion
	}

	/// <summary>
	/// Holds content fields from parsing and user fields from ownership and progress. The user
	/// fields' initial values match what ClearUserSpecificData restores.
	/// </summary>
	[Serializable]
	public class MapPackageModel {
		public string Id;
		public string Name;
		public bool Owned;
		/// <summary>
		/// -1 stands for no time limit or not owned; only time-limited ownership sets a day count.
		/// </summary>
		public int DaysLeft = -1;
		public DateTime StartLearningDate;
		/// <summary>
		/// The value 1 means topics unlock in order; see IsOrderByTopic.
		/// </summary>
		public int OrderByTopic = 1;
		public int topicLimit = -1;

		public List<MapTopicModel> TopicsList = new List<MapTopicModel>();

		/// <summary>
		/// Derived from OrderByTopic, so JsonIgnore keeps Json.NET from writing it as a separate
		/// field.
		/// </summary>
		[JsonIgnore] public bool IsOrderByTopic {
			get {
				return OrderByTopic == 1;
			}
		}
	}

	public class TopicLesson
	{
		public string Id;
		/// <summary>
		/// Json.NET reads and writes this field under the JSON name "name".
		/// </summary>
		[JsonProperty("name")]public string IntModeDescription;
		public int Difficulty;
		public string IntMode;
		public string AssetSetId;
		public string Icon;
		public bool isOutroResultsExists;
		public bool isPassed;
		/// <summary>
		/// Comma-separated thresholds. ParseTopics overwrites this default for lessons present in
		/// the topics response.
		/// </summary>
		public string CutoffScores = "80,60,40,25,10";
		public int PointsPerWord = 10;
	}
}
