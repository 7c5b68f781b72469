/*
 * Requests topic data for a list of topic ids, sending each one with the timestamp of its locally
 * stored response, through the shared sync request. On success, a present result is saved to the
 * response cache and then parsed into the map model. Success is reported even when the typed
 * result is null.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using UnityEngine;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Caching;

using System.Linq;

namespace Dramevio.PreSchool.Network {
    public class TopicReceiver : SyncReceiver {
        TopicsRequest _topicRequest;

        public TopicReceiver(System.Collections.Generic.List<string> topicIDs) {
            // Maps each id to its stored timestamp as a string, for example ["t1","t2"] gives
            // {"t1": ts1, "t2": ts2}. ToDictionary throws if the same id appears twice.
            _topicRequest = new TopicsRequest(topicIDs.ToDictionary(topicId => topicId
                , topicId => LocalDbManager.GetResponseTimestamp<DbTableModelTopics>(topicId).ToString()));
            PushToSyncRequest(_topicRequest);

            AnalyticsService.PushSyncRequestAnalyticsData("Get Topics");
        }

        protected override void ReceiveInternal() {
            // Calls Execute without a null check, so PushToSyncRequest must have set _syncRequest.
            _syncRequest.Execute();

            AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            if (response != null) {
                // A null typed result skips saving and parsing, but success is still reported
                // below.
                if (_topicRequest.Result != null) {
                    // The result is written to the cache before it is parsed into the map model.
                    ResponseCaching.SaveToCache(_topicRequest.Result);
                    App.Instance.MapModel.ParseTopics(_topicRequest.Result);
                }

                AnalyticsService.GetTopicsRequest(new AnalyticsService.RequestResultTemplate(true));
                FireOnReceive(true, string.Empty);
            } else {
                Debug.LogError("but respData == null");
                FireOnReceive(false, string.Empty);
            }
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object r) {
            AnalyticsService.GetTopicsRequest(new AnalyticsService.RequestResultTemplate(false, sender.Error.error, sender.Error.errorType.ToString()));
            FireOnReceive(false, sender.Error);
        }
    }
}
