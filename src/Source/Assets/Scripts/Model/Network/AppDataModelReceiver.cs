/*
 * Refreshes the app's map model (categories, packages, topics and words) from the server at most
 * once per hour, based on the time of the last successful sync kept in PlayerPrefs. When a refresh
 * is due, the constructor replaces App.Instance.MapModel with an empty one and builds four sync
 * requests merged into one host. Categories and packages carry timestamps from the local database,
 * while topics and words carry per-item timestamps read from the response cache. On success the
 * sync time is stored first, then each result is merged into the cache and parsed into the new
 * MapModel.
 */
using System;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Dramevio.Core;
using Dramevio.PreSchool.Model;
using UnityEngine;

namespace Dramevio.PreSchool.Network
{
    public class AppDataModelReceiver : BaseReceiver
    {
        /// <summary>
        /// PlayerPrefs key holding the JSON-serialized UTC time of the last successful sync.
        /// </summary>
        public static readonly string TOPICS_REQUEST_DATE_TIME_KEY = "topicsRequestDateTime";
        private const float _UPDATE_INTERVAL_MINUTES = 60f;
        /// <summary>
        /// Held as IAppDataRequest; only Execute and the two response events are used.
        /// </summary>
        private IAppDataRequest _syncRequest;
        private CategoriesRequest _categoriesRequest;
        private PackagesRequest _packagesRequest;
        private TopicsRequest _topicsRequest;
        private WordsRequest _wordsRequest;
        
        public AppDataModelReceiver() : base(true)
        {
            var dateTimeStr = PlayerPrefs.GetString(TOPICS_REQUEST_DATE_TIME_KEY, string.Empty);
            // With no stored value, the time for timestamp 0 is written to PlayerPrefs and used as
            // the last sync time.
            var dateTime = Timestamp.TimestampToTime(0L);
            if (!string.IsNullOrEmpty(dateTimeStr))
            {
                dateTime = Json.DeserializeFromString<DateTime>(dateTimeStr);
            }
            else
            {
                dateTimeStr = Json.SerializeToString(dateTime);
                PlayerPrefs.SetString(TOPICS_REQUEST_DATE_TIME_KEY, dateTimeStr);
                PlayerPrefs.Save();
            }
            
            // Skipped only when a MapModel already exists and the last sync is under 60 minutes
            // old. For example, after a sync at 10:00, a receiver built at 10:30 skips, while one
            // built at 11:05 refreshes. When skipping, no request is built.
            if (App.Instance.MapModel != null && dateTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
            {
                _isReceivingSkipped = true;
                Debug.Log("<color=blue>appdatamodel update not needed</color>");
                return;
            }
            
            // The old model is replaced before any request runs, so until success the app sees an
            // empty MapModel.
            App.Instance.MapModel = new MapModel();
            
            //Создание коллекциии TopicData 
            TopicsResponse requestResult = ResponseCaching.LoadTopicsFromCache();
            var topicPostData = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var topics in requestResult.topics)
            {
                // Each cached topic key maps to its timestamp as a string, the form TopicsRequest
                // takes.
                topicPostData.Add(topics.Key, topics.Value.timestamp.ToString());
            }


            //Создание WordsTimestepsPostData
            WordsResponse requestResult2 = ResponseCaching.LoadWordsFromCache();
            var wordsPostData = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var words in requestResult2.Words)
            {
                wordsPostData.Add(words.Key, words.Value.timestamp.ToString());
            }
            
            #region Пока пустой список но метод просит
            // Every configured feature id, not only the first, goes to the categories and packages
            // requests.
            var featureIds = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(AppSettings.Instance.Features, f => f.FeatureId));
            // Each request is also kept in its own field because the success handler reads the
            // individual results.
            var syncRequests = new System.Collections.Generic.List<ISyncRequest>() { (_categoriesRequest = new CategoriesRequest(LocalDbManager.GetResponseTimestamp<DbTableModelCategories>(), featureIds)),
                (_packagesRequest = new PackagesRequest(LocalDbManager.GetResponseTimestamp<DbTableModelPackages>(), featureIds)), (_topicsRequest = new TopicsRequest(topicPostData)), (_wordsRequest = new WordsRequest(wordsPostData)) };
            #endregion
            _syncRequest = SyncRequestHost.MergeOrCreate(App.Instance.ServerInfo.apiHost,
            AppSettings.Instance.AuthSettings.UserID,
            AppSettings.Instance.SPID,
            AppSettings.Instance.API_VERSION,
            AppSettings.Instance.CLOUDAPP_VERSION
            , syncRequests.ToArray());
            
            _syncRequest.OnResponseSuccess += SyncRequest_OnResponseSuccess;
            _syncRequest.OnResponseFailure += SyncRequest_OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }


        private void SyncRequest_OnResponseSuccess(IAppDataRequest sender, object r)
        {
            // The sync time is stored before parsing, so the hour-long window starts at this
            // success.
            var dateTimeStr = Json.SerializeToString(DateTime.UtcNow);
            PlayerPrefs.SetString(TOPICS_REQUEST_DATE_TIME_KEY, dateTimeStr);
            PlayerPrefs.Save();

            var categories =
                BaseReceiver.UpdateAndRetrieveFromCache<CategoriesResponse>(_categoriesRequest.Result);
            var packages =
                BaseReceiver.UpdateAndRetrieveFromCache<PackagesResponse>(_packagesRequest.Result);
            var topics = BaseReceiver.UpdateAndRetrieveFromCache<TopicsResponse>(_topicsRequest.Result);           
            var words = BaseReceiver.UpdateAndRetrieveFromCache<WordsResponse>(_wordsRequest.Result);
            // Categories and packages are parsed together, then topics and words, all into the
            // MapModel created in the constructor.
            App.Instance.MapModel.ParseCategoriesPackages(categories, packages);
            App.Instance.MapModel.ParseTopics(topics);
            App.Instance.MapModel.ParseWords(words);
            
            FireOnReceive(true, string.Empty);
        }

        private void SyncRequest_OnResponseFailure(IAppDataRequest sender, object response)
        {
            Debug.LogError("categoriesRequest failure: " + sender.Error);
            // The stored sync time is not updated on failure.
            FireOnReceive(false, sender.Error);
        }
    }
}
