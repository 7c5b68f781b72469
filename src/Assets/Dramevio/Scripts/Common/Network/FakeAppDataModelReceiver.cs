/*
 * Builds one combined sync request for topics and words and feeds the results into a MapModel. The
 * constructor reads the cached topic and word responses and pairs each cached key with its
 * timestamp text. It wraps those maps in a TopicsRequest and a WordsRequest, hands both to
 * SyncRequestHost, and listens to the returned IAppDataRequest. ReceiveInternal only executes that
 * request. On success, categories, packages, topics and words are each updated in and read back
 * from the cache, parsed into the model, and a successful receive is reported; on failure the
 * request's error is logged and passed on.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Caching;
using Dramevio.PreSchool.Model;
using System.Collections.Generic;
using System.Linq;

using Dramevio.Common.Resources;
using UnityEngine;

namespace Dramevio.PreSchool.Network
{
    public class FakeAppDataModelReceiver : BaseReceiver
    {
        const float _UPDATE_INTERVAL_MINUTES = 1440; //24 hours

        MapModel _mapModel = new MapModel();
        /// <summary>
        /// The single request whose success and failure events drive this class; it carries both
        /// _topicsRequest and _wordsRequest.
        /// </summary>
        IAppDataRequest _syncRequest;
        TopicsRequest _topicsRequest;
        WordsRequest _wordsRequest;

        public FakeAppDataModelReceiver(MapModel mapModel) : base(true)
        {
            _mapModel = mapModel;

            // Each cached topic key is mapped to its timestamp as a string, and that map is the
            // only input given to TopicsRequest; Dictionary.Add throws if the same key is added
            // twice.
            TopicsResponse cashedTopics = ResponseCaching.LoadTopicsFromCache();

            Dictionary<string, string> topicsDic = new Dictionary<string, string>();
            foreach (var item in cashedTopics.topics)
            {
                topicsDic.Add(item.Key, item.Value.timestamp.ToString());
            }

            _topicsRequest = new TopicsRequest(topicsDic);

            WordsResponse cashedWords = ResponseCaching.LoadWordsFromCache();

            Dictionary<string, string> wordsDic = new Dictionary<string, string>();
            foreach (var item in cashedWords.Words)
            {
                wordsDic.Add(item.Key, item.Value.timestamp.ToString());
            }

            _wordsRequest = new WordsRequest(wordsDic);

            List<ISyncRequest> syncRequests = new List<ISyncRequest>()
            {
                _topicsRequest,
                _wordsRequest
            };

            // Both sub-requests go to SyncRequestHost as one array, and only the returned object's
            // events are subscribed, so the sub-requests' Result values are read once that object
            // reports success.
            _syncRequest = SyncRequestHost.MergeOrCreate("http://appdev.example", "YOUR_PRODUCT_ID", "YOUR_APP_ID", 
                8, 4, syncRequests.ToArray());

            _syncRequest.OnResponseSuccess += SyncRequest_OnResponseSuccess;
            _syncRequest.OnResponseFailure += SyncRequest_OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        void SyncRequest_OnResponseSuccess(IAppDataRequest sender, object r)
        {
            // Topics and words pass fresh results from their sub-requests, with topics first
            // merged into the cached copy; categories and packages pass null.
            var categoriesResponse = UpdateAndRetrieveFromCache<CategoriesResponse>(null);
            var packagesResponse = UpdateAndRetrieveFromCache<PackagesResponse>(null);
            var topicsResponse = UpdateAndRetrieveFromCache<TopicsResponse>(RefreshSomeTopicsData(_topicsRequest.Result));
            var wordsResponse = UpdateAndRetrieveFromCache<WordsResponse>(_wordsRequest.Result);

            _mapModel.ParseMapModelResponses(categoriesResponse, packagesResponse, topicsResponse, wordsResponse);

            FireOnReceive(true, string.Empty);
        }

        void SyncRequest_OnResponseFailure(IAppDataRequest sender, object response)
        {
            Debug.LogError("categoriesRequest failure: " + sender.Error);
            FireOnReceive(false, sender.Error);
        }

        /// <summary>
        /// Returns null for a null response. Otherwise it reloads the cached topics and, for each
        /// response topic whose key matches a cached one, copies isFree, the timestamp and the
        /// cutoffScores of lessons present in both. The cached set is returned, so a topic found
        /// only in the response is dropped. Example: response topic A has lessons L1 and L2, and
        /// cached A has L1 and L3; L1 takes the new scores, L3 keeps its old ones, and L2 is
        /// ignored.
        /// </summary>
        TopicsResponse RefreshSomeTopicsData(TopicsResponse response)
        {
            if (response == null)
            {
                return null;
            }
            var cashedTopics = ResponseCaching.LoadTopicsFromCache();

            foreach (var responseTopic in response.topics)
            {
                foreach (var cachedTopic in cashedTopics.topics)
                {
                    if (responseTopic.Key == cachedTopic.Key)
                    {
                        cachedTopic.Value.isFree = responseTopic.Value.isFree;
                        foreach (var cashedLesson in cachedTopic.Value.lessons)
                        {
                            if (responseTopic.Value.lessons.ContainsKey(cashedLesson.Key))
                                cashedLesson.Value.cutoffScores = responseTopic.Value.lessons[cashedLesson.Key].cutoffScores;
                        }
                        cachedTopic.Value.timestamp = responseTopic.Value.timestamp;
                    }
                }
            }
            return cashedTopics;
        }
    }
}
