using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;

namespace Dramevio.Common.Caching
{
    /// <summary>
    /// Local SQLite database under Application.persistentDataPath: cached responses, users and localization.
    /// </summary>
    public static class LocalDbManager
    {
        private const string DB_FILE_NAME = "localdb.sqlite";

        private static SQLiteConnection _db;
        private static string _dbPath;

        private static SQLiteConnection Db
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, DB_FILE_NAME);
                if (_db != null && _dbPath == path)
                    return _db;

                if (_db != null)
                    _db.Close();
                Directory.CreateDirectory(Application.persistentDataPath);
                _db = new SQLiteConnection(path);
                _dbPath = path;
                _db.CreateTable<DbTableModelTopics>();
                _db.CreateTable<DbTableModelCategories>();
                _db.CreateTable<DbTableModelPackages>();
                _db.CreateTable<DbTableModelWords>();
                _db.CreateTable<DbTableModelFeatures>();
                _db.CreateTable<DbTableModelUsers>();
                _db.CreateTable<DbTableModelDictionary>();
                _db.CreateTable<DbTableModelResources>();
                return _db;
            }
        }

        public static List<T> GetResponse<T>() where T : new()
        {
            return Db.Table<T>().ToList();
        }

        /// <summary>
        /// Timestamp of one cached entry, or the newest of the table; 0 if none.
        /// </summary>
        public static long GetResponseTimestamp<T>(string key = null) where T : DbTableModelResponse, new()
        {
            var rows = Db.Table<T>().ToList().Where(row => key == null || row.Key == key).ToList();
            return rows.Count == 0 ? 0 : rows.Max(row => row.Timestamp);
        }

        public static void AddOrUpdateResponse<T>(List<DbTableModelResponse> rows) where T : DbTableModelResponse
        {
            Db.RunInTransaction(() => rows.ForEach(row => Db.InsertOrReplace(row, typeof(T))));
        }

        public static void AddOrUpdateFeatures(IEnumerable<DbTableModelFeatures> rows)
        {
            Db.RunInTransaction(() =>
            {
                foreach (var row in rows)
                    Db.InsertOrReplace(row);
            });
        }

        public static DbTableModelUsers GetUser(string userId)
        {
            return Db.Find<DbTableModelUsers>(userId);
        }

        /// <summary>
        /// Stores the parts of the user row that are set; the other cached parts stay.
        /// </summary>
        public static void AddOrUpdateUsers(DbTableModelUsers user)
        {
            var stored = GetUser(user.Id);
            if (stored != null)
            {
                if (user.OwnedPackages == null)
                {
                    user.OwnedPackages = stored.OwnedPackages;
                    user.OwnedPackagesTimestamp = stored.OwnedPackagesTimestamp;
                }
                if (user.LearningProgress == null)
                {
                    user.LearningProgress = stored.LearningProgress;
                    user.LearningProgressTimestamp = stored.LearningProgressTimestamp;
                }
                if (user.RepetitionVocabulary == null)
                {
                    user.RepetitionVocabulary = stored.RepetitionVocabulary;
                    user.RepetitionVocabularyTimestamp = stored.RepetitionVocabularyTimestamp;
                }
            }
            Db.InsertOrReplace(user);
        }

        public static DbTableModelResources GetResource(string key)
        {
            return Db.Find<DbTableModelResources>(key);
        }

        public static void AddOrUpdateResource(DbTableModelResources resource)
        {
            Db.InsertOrReplace(resource);
        }

        public static DbTableModelDictionary GetDictionary(string key, string language)
        {
            return Db.Find<DbTableModelDictionary>(key + "/" + language);
        }

        public static long GetDictionaryTimestamp(string key, string language)
        {
            var dictionary = GetDictionary(key, language);
            return dictionary == null ? -1 : dictionary.Timestamp;
        }

        public static void AddOrUpdateLocalization(DbTableModelDictionary dictionary)
        {
            Db.InsertOrReplace(dictionary);
        }
    }
}
