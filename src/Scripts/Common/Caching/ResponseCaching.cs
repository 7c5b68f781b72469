/*
 * Caches server responses of several types in a local database through LocalDbManager and rebuilds
 * the same response objects from the stored rows. Each response type is split into per-item rows
 * (topics, packages, categories, words) or into fields of a per-user record (owned packages,
 * learning progress, repetition vocabulary), with item values serialized to strings.
 * UpdateAndRetrieveFromCache is the combined entry point: it stores a fresh response, then always
 * returns what the cache now holds. Packages are stored without their feature grouping, so loading
 * them first rebuilds categories to work out which feature each package belongs to. Topics rows
 * are also kept in memory and refreshed whenever topics are saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using UnityEngine;

namespace Dramevio.Common.Caching
{
    public static class ResponseCaching
    {
        #region Cache fields

        /// <summary>
        /// In-memory copy of the topic rows, filled lazily by TopicList and reset to null by
        /// SaveToCache(TopicsResponse) so the next read goes back to the database.
        /// </summary>
        private static List<DbTableModelTopics> _topicsList;
        #endregion

        #region Properties
        private static List<DbTableModelTopics> TopicList
        {
            get
            {
                // Lazy load: the database is read only when the field is null, and then stays in
                // memory until topics are saved again.
                return _topicsList ??
                       (_topicsList = LocalDbManager.GetResponse<DbTableModelTopics>());
            }
        }
        #endregion

        #region SaveTo/LoadFromCache
        /// <summary>
        /// Saves a non-null response, then reloads from the database, so the caller gets the merged
        /// cache contents rather than the response it passed. A null response skips the save and
        /// just returns cached data. Types are matched with exact typeof equality, so an unlisted
        /// type is not saved and LoadFromCache logs a warning and returns null.
        /// </summary>
        public static TResponseType UpdateAndRetrieveFromCache<TResponseType>(TResponseType response, string userId)
            where TResponseType : class
        {
            var type = typeof(TResponseType);
            // Null or empty user ids fall back to "0", so anonymous data is stored under the same
            // user row on save and on load.
            userId = string.IsNullOrEmpty(userId) ? "0" : userId;
            if (response != null)
            {
                if (type == typeof(TopicsResponse))
                {
                    SaveToCache(response as TopicsResponse);
                }
                else if (type == typeof(PackagesResponse))
                {
                    SaveToCache(response as PackagesResponse);
                }
                else if (type == typeof(CategoriesResponse))
                {
                    // Categories saved this way get a features timestamp of 0.
                    SaveToCache(response as CategoriesResponse, 0);
                }
                else if (type == typeof(WordsResponse))
                {
                    SaveToCache(response as WordsResponse);
                }
                else if (type == typeof(OwnedPackagesResponse))
                {
                    SaveToCache(response as OwnedPackagesResponse, userId);
                }
                else if (type == typeof(LearningProgressResponse))
                {
                    SaveToCache(response as LearningProgressResponse, userId);
                }
                else if (type == typeof(RepetitionVocabularyByFeatureResponse))
                {
                    SaveToCache(response as RepetitionVocabularyByFeatureResponse, userId);
                }
            }

            // Passing null as the response forces LoadFromCache to read from the database instead
            // of echoing the argument back.
            return LoadFromCache<TResponseType>(null, userId);
        }

        /// <summary>
        /// Stores category rows and one feature row per (feature id, language) pair listing that
        /// feature's categories. A listed category is expanded one level with its direct
        /// subCategories. Example: feature "f1" in "en" lists ["a"] and "a" has subCategories
        /// ["b","c"], so the stored list is ["a","b","c"].
        /// </summary>
        public static void SaveToCache(CategoriesResponse response, long featuresTimestamp)
        {
            var tableList = new Dictionary<string, DbTableModelResponse>();
            var catIdsList = new List<string>();
            var mappedCatIds = new Dictionary<KeyValuePair<string, string>, List<string>>();
            var catParentDic = new Dictionary<string, List<string>>();

            foreach (var lang in response.categoriesByFeatures)
            {
                foreach (var category in lang.Value.categories)
                {
                    // Rows are keyed by category id only, so the same id appearing under two
                    // languages keeps the data from the last language enumerated.
                    tableList[category.Key] = new DbTableModelCategories()
                    {
                        Key = category.Key,
                        Value = category.Value.SerializeToString(),
                        Timestamp = response.categoriesByFeaturesTimestamp
                    };

                    if (category.Value.subCategories != null)
                    {
                        // catParentDic accumulates across languages and is filled for a language
                        // before its categoryIds are processed, so that language's parents are
                        // always known when expanding.
                        catParentDic[category.Key] = category.Value.subCategories.ToList();
                    }
                }

                foreach (var featureCategoryIds in lang.Value.categoryIds)
                {
                    var keyPair = new KeyValuePair<string, string>(featureCategoryIds.Key, lang.Key);
                    if (!mappedCatIds.ContainsKey(keyPair))
                    {
                        mappedCatIds.Add(keyPair, new List<string>());
                    }

                    mappedCatIds[keyPair].AddRange(featureCategoryIds.Value);
                    foreach (var catId in featureCategoryIds.Value)
                    {
                        if (catParentDic.ContainsKey(catId))
                        {
                            mappedCatIds[keyPair].AddRange(catParentDic[catId]);
                        }
                    }

                    // Removes duplicates that arise when a subcategory is also listed directly or
                    // comes from two parents.
                    mappedCatIds[keyPair] = mappedCatIds[keyPair].Distinct().ToList();
                }
            }

            // Union of every feature's list gives the set of category ids to store. Categories not
            // reachable from any feature are not written, and every id in the union must have an
            // entry in tableList for the lookup below.
            catIdsList.AddRange(mappedCatIds.Aggregate(new List<string>(),
                (ids, catIds) => ids.Union(catIds.Value).ToList()));
            LocalDbManager.AddOrUpdateResponse<DbTableModelCategories>(catIdsList.Select(id => tableList[id]).ToList<DbTableModelResponse>());
            LocalDbManager.AddOrUpdateFeatures(mappedCatIds.Select(
                feature => new DbTableModelFeatures()
                {
                    Key = feature.Key.Key,
                    Language = feature.Key.Value,
                    Categories = feature.Value.SerializeToString(),
                    Timestamp = featuresTimestamp
                }));
        }

        /// <summary>
        /// Flattens all features into one list of package rows keyed by package id. The feature
        /// grouping is not stored; LoadPackagesFromCache derives it again from the cached
        /// categories.
        /// </summary>
        public static void SaveToCache(PackagesResponse response)
        {
            var tableList = new List<DbTableModelResponse>();

            foreach (var featurePackages in response.packagesByFeatures)
            {
                foreach (var pack in featurePackages.Value)
                {
                    tableList.Add(new DbTableModelPackages()
                    {
                        Key = pack.Key,
                        Value = pack.Value.SerializeToString(),
                        Timestamp = response.packagesByFeaturesTimestamp
                    });
                }
            }


            LocalDbManager.AddOrUpdateResponse<DbTableModelPackages>(tableList);
        }

        public static void SaveToCache(TopicsResponse response)
        {
            var tableList = new List<DbTableModelResponse>();

            foreach (var topic in response.topics)
            {
                tableList.Add(new DbTableModelTopics()
                {
                    Key = topic.Key,
                    Value = topic.Value.SerializeToString(),
                    Timestamp = topic.Value.timestamp
                });
            }

            LocalDbManager.AddOrUpdateResponse<DbTableModelTopics>(tableList);
            // Drops the in-memory topic list so TopicList reloads the rows just written.
            _topicsList = null;
        }

        public static void SaveToCache(WordsResponse response)
        {
            var tableList = new List<DbTableModelResponse>();

            foreach (var word in response.Words)
            {
                tableList.Add(new DbTableModelWords()
                {
                    Key = word.Key,
                    Value = word.Value.SerializeToString(),
                    Timestamp = word.Value.timestamp
                });
            }

            LocalDbManager.AddOrUpdateResponse<DbTableModelWords>(tableList);
        }

        /// <summary>
        /// The three user SaveToCache overloads each build a users record with the id and only
        /// their own serialized field and timestamp set.
        /// </summary>
        public static void SaveToCache(OwnedPackagesResponse response, string userId)
        {
            var ownedPackages = new DbTableModelUsers()
            {
                Id = userId,
                OwnedPackages = response.ownedPackages.SerializeToString(),
                OwnedPackagesTimestamp = response.ownedPackagesTimestamp
            };

            LocalDbManager.AddOrUpdateUsers(ownedPackages);
        }

        public static void SaveToCache(LearningProgressResponse response, string userId)
        {
            var progress = new DbTableModelUsers()
            {
                Id = userId,
                LearningProgress = response.learningProgress.SerializeToString(),
                LearningProgressTimestamp = response.learningProgressTimestamp
            };

            LocalDbManager.AddOrUpdateUsers(progress);
        }

        public static void SaveToCache(RepetitionVocabularyByFeatureResponse response, string userId)
        {
            LocalDbManager.AddOrUpdateUsers(new DbTableModelUsers()
            {
                Id = userId,
                RepetitionVocabulary = response.repetitionVocabulary.SerializeToString(),
                RepetitionVocabularyTimestamp = response.repetitionVocabularyTimestamp
            });
        }

        /// <summary>
        /// Returns a non-null response argument unchanged without touching the database. Otherwise
        /// dispatches on the exact type to the matching loader; user-specific loaders receive
        /// userId as given here, with no "0" fallback applied.
        /// </summary>
        public static TResponseType LoadFromCache<TResponseType>(TResponseType response = null, string userId = null)
            where TResponseType : class
        {
            var type = typeof(TResponseType);

            if (response != null)
            {
                return response;
            }

            if (type == typeof(TopicsResponse))
            {
                return LoadTopicsFromCache() as TResponseType;
            }
            else if (type == typeof(PackagesResponse))
            {
                return LoadPackagesFromCache() as TResponseType;
            }
            else if (type == typeof(CategoriesResponse))
            {
                return LoadCategoriesFromCache() as TResponseType;
            }
            else if (type == typeof(WordsResponse))
            {
                return LoadWordsFromCache() as TResponseType;
            }
            else if (type == typeof(OwnedPackagesResponse))
            {
                return LoadOwnedPackagesFromCache(userId) as TResponseType;
            }
            else if (type == typeof(LearningProgressResponse))
            {
                return LoadLearningProgressFromCache(userId) as TResponseType;
            }
            else if (type == typeof(RepetitionVocabularyByFeatureResponse))
            {
                return LoadRepetitionVocabularyByFeatureFromCache(userId) as TResponseType;
            }
            else
            {
                Debug.LogWarning(
                    $"Unknown response type - {typeof(TResponseType).Name}! Unable to load from cache!");
                return null;
            }
        }


        /// <summary>
        /// Rebuilds the categories response from the feature rows grouped by language. For each
        /// language, the category dictionary is built from the category ids of all its features, so
        /// each id must have a stored category row and must appear in only one feature of that
        /// language, as ToDictionary rejects repeated keys.
        /// </summary>
        public static CategoriesResponse LoadCategoriesFromCache()
        {
            var categories = LocalDbManager.GetResponse<DbTableModelCategories>().ToDictionary(
                wmodel => wmodel.Key,
                wmodel => wmodel.Value.DeserializeFromString<CategoriesResponse.CategoryData>());

            var features = LocalDbManager.GetResponse<DbTableModelFeatures>().ToDictionary(
                feature => new KeyValuePair<string, string>(feature.Key, feature.Language),
                feature => feature.Categories.DeserializeFromString<List<string>>());

            var categoriesByFeatures = features.GroupBy(feature => feature.Key.Value).ToDictionary(
                grouping => grouping.Key,
                grouping => new CategoriesResponse.Categories()
                {
                    categories = grouping.SelectMany(ft => ft.Value).ToDictionary(cat => cat, cat => categories[cat]),
                    categoryIds =
                        grouping.ToDictionary(ft => ft.Key.Key, ft => ft.Value)
                });

            return new CategoriesResponse()
            {
                categoriesByFeatures = categoriesByFeatures,
                categoriesByFeaturesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelCategories>()
            };
        }

        public static PackagesResponse LoadPackagesFromCache()
        {
            var categories = LoadCategoriesFromCache();
            var packagesToFeatures = CreatePackagesToFeaturesMapping(categories);

            // Deserializes every package row, looks up its feature id in the mapping built from
            // categories, and groups packages into one dictionary per feature. Every stored
            // package must have an entry in packagesToFeatures for the lookup to succeed.
            var packages = LocalDbManager.GetResponse<DbTableModelPackages>()
                .ToDictionary(pac => pac.Key, pac => pac.Value.DeserializeFromString<PackagesResponse.PackageData>()).GroupBy(pac => packagesToFeatures[pac.Key]).ToDictionary(pac => pac.Key, pac => pac.Aggregate(new Dictionary<string, PackagesResponse.PackageData>(), (dict, kv) =>
            {
                dict.Add(kv.Key, kv.Value);
                return dict;
            })); 

            return new PackagesResponse()
            {
                packagesByFeatures = packages,
                packagesByFeaturesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelPackages>()
            };
        }

        /// <summary>
        /// Load single topic from cache
        /// </summary>
        public static TopicsResponse.TopicData LoadTopicFromCache(string topicId)
        {
            // Linear scan over the cached topic rows, deserializing only the match; returns null
            // when no row has this id.
            for (var i = 0; i < TopicList.Count; i++)
            {
                if (TopicList[i].Key == topicId)
                {
                    return TopicList[i].Value.DeserializeFromString<TopicsResponse.TopicData>();
                }
            }

            return null;
        }

        /// <summary>
        /// Load the list of topics
        /// </summary>
        public static TopicsResponse LoadTopicsFromCache()
        {
            var response = new TopicsResponse()
            {
                topics = TopicList.ToDictionary(
                    wmodel => wmodel.Key,
                    wmodel => wmodel.Value.DeserializeFromString<TopicsResponse.TopicData>()
                )
            };
            return response;
        }

        /// <summary>
        /// Spreads topic deserialization over frames, yielding once before starting and then every
        /// itemPerFrame items, and passes the result to the callback at the end. Example: 25 topics
        /// gives itemPerFrame 25 / 10 = 2, so it yields after items 0, 2, 4 through 24; below 20
        /// topics itemPerFrame is 1 and it yields after every item.
        /// </summary>
        public static IEnumerator LoadTopicsFromCacheCoroutine(System.Action<TopicsResponse> onFinishCallback)
        {
            var topicDic = new Dictionary<string, TopicsResponse.TopicData>();
            // Integer division aims at about ten batches; Max keeps the step at least 1 so the
            // modulo below never divides by zero.
            var itemPerFrame = Mathf.Max(1, TopicList.Count / 10);
            yield return new WaitForEndOfFrame();
            for (var i = 0; i < TopicList.Count; i++)
            {
                topicDic.Add(TopicList[i].Key, TopicList[i].Value.DeserializeFromString<TopicsResponse.TopicData>());

                // The i % itemPerFrame test includes i == 0, so the first item is also followed by
                // a yield here, unlike the words coroutine.
                if (i % itemPerFrame == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            
            var topicResponse = new TopicsResponse() {topics = topicDic};
            onFinishCallback?.Invoke(topicResponse);
        }

        /// <summary>
        /// Load the list of words
        /// </summary>
        public static WordsResponse LoadWordsFromCache()
        {
            var response = new WordsResponse();
            response.Words = LocalDbManager.GetResponse<DbTableModelWords>().ToDictionary(
                wmodel => wmodel.Key,
                wmodel => wmodel.Value.DeserializeFromString<WordsResponse.Word>());
            return response;
        }

        /// <summary>
        /// Same frame-spreading scheme as the topics coroutine, but it reads the rows once up front
        /// and skips the yield at i == 0. Example: 25 words gives itemPerFrame 2 and yields after
        /// items 2, 4 through 24.
        /// </summary>
        public static IEnumerator LoadWordsFromCacheCoroutine(System.Action<WordsResponse> onFinishCallback)
        {
            var wordsList = LocalDbManager.GetResponse<DbTableModelWords>();
            yield return new WaitForEndOfFrame();
            var wordsDic = new Dictionary<string, WordsResponse.Word>();
            var itemPerFrame = Mathf.Max(1, wordsList.Count / 10);
            for (int i = 0; i < wordsList.Count; i++)
            {
                wordsDic.Add(wordsList[i].Key, wordsList[i].Value.DeserializeFromString<WordsResponse.Word>());
                if (i % itemPerFrame == 0 && i != 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            var wordsResponse = new WordsResponse() {Words = wordsDic};
            onFinishCallback?.Invoke(wordsResponse);
        }

        /// <summary>
        /// Load the owned package data
        /// </summary>
        public static OwnedPackagesResponse LoadOwnedPackagesFromCache(string userId)
        {
            // A missing user record is replaced by an empty one with the requested id, so a
            // response object is still returned; a null field is turned into an empty string
            // before deserializing.
            var user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers() {Id = userId};
            var response = new OwnedPackagesResponse()
            {
                ownedPackages =
                    (user.OwnedPackages ?? string.Empty)
                    .DeserializeFromString<Dictionary<string, OwnedPackagesResponse.PackageOwnershipData>>(),
                ownedPackagesTimestamp = user.OwnedPackagesTimestamp
            };

            return response;
        }

        /// <summary>
        /// Load the learning progress
        /// </summary>
        public static LearningProgressResponse LoadLearningProgressFromCache(string userId)
        {
            // Same fallback as for owned packages: an absent user or an absent progress string
            // still yields a response object built from a blank record.
            var user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers() {Id = userId};
            var response = new LearningProgressResponse()
            {
                learningProgress =
                    (user.LearningProgress ?? string.Empty)
                    .DeserializeFromString<Dictionary<string, LearningProgressResponse.PackageProgress>>(),
                learningProgressTimestamp = user.LearningProgressTimestamp
            };

            return response;
        }
        public static RepetitionVocabularyByFeatureResponse LoadRepetitionVocabularyByFeatureFromCache(string userId)
        {
            // Unlike the two loaders above, an empty or null vocabulary string yields a null
            // repetitionVocabulary instead of being deserialized.
            var user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers() {Id = userId};
            return new RepetitionVocabularyByFeatureResponse()
            {
                repetitionVocabulary = string.IsNullOrEmpty(user.RepetitionVocabulary)
                    ? null
                    : user.RepetitionVocabulary.DeserializeFromString<RepetitionVocabularyByFeatureResponse.RepetitionVocabulary>(),
                repetitionVocabularyTimestamp = user.RepetitionVocabularyTimestamp
            };
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Maps each package id to the feature id it belongs to, working per language on a rebuilt
        /// categories response. Direct packages of a feature's listed categories are mapped first,
        /// then subcategories inherit their parent's feature, then packages of any category still
        /// unmapped take their category's feature. catToFeatures is shared across languages.
        /// </summary>
        private static Dictionary<string, string> CreatePackagesToFeaturesMapping(CategoriesResponse categories)
        {
            var catToFeatures = new Dictionary<string, string>();
            var packagesToFeatures = new Dictionary<string, string>();

            foreach (var lang in categories.categoriesByFeatures)
            {
                foreach (var featureCategoryIds in lang.Value.categoryIds)
                {
                    foreach (var catId in featureCategoryIds.Value)
                    {
                        // Plain assignment, so a category listed under several features ends up
                        // with the last feature enumerated.
                        catToFeatures[catId] = featureCategoryIds.Key;
                    }

                    // Categories without a packages list contribute nothing instead of a null
                    // sequence.
                    IEnumerable<string> GetCatPackages(string id) => lang.Value.categories[id].packages ?? Enumerable.Empty<string>();
                    foreach (var packId in featureCategoryIds.Value.SelectMany(GetCatPackages))
                    {
                        // Packages from directly listed categories overwrite any earlier mapping;
                        // the later passes only fill gaps.
                        packagesToFeatures[packId] = featureCategoryIds.Key;
                    }
                }

                foreach (var category in lang.Value.categories)
                {
                    if (category.Value.subCategories == null)
                        continue;

                    foreach (var catId in category.Value.subCategories)
                    {
                        if (!catToFeatures.ContainsKey(catId))
                        {
                            // A subcategory not yet mapped takes its parent's feature; the
                            // parent's own entry must already be in catToFeatures, either from a
                            // feature list or from an earlier category in this loop.
                            catToFeatures.Add(catId, catToFeatures[category.Key]);
                        }
                    }
                }

                foreach (var category in lang.Value.categories)
                {
                    if (category.Value.packages == null)
                        continue;

                    foreach (var catId in category.Value.packages)
                    {
                        if (!packagesToFeatures.ContainsKey(catId))
                        {
                            // Packages not reached through a feature list take the feature of the
                            // category that holds them; that category must already have a feature
                            // entry.
                            packagesToFeatures.Add(catId, catToFeatures[category.Key]);
                        }
                    }
                }
            }

            return packagesToFeatures;
        }
        #endregion
    }
}
