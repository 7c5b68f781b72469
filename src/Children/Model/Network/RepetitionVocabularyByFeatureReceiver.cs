/*
 * Fetches the repetition vocabulary for the given feature ids from the server, seeded with the
 * timestamp of the current user's cached copy. On success it merges the result into the cache and
 * hands the merged response to App.Instance.MapModel. The constructor builds the request and the
 * host and subscribes both handlers. ReceiveInternal then executes the host, and exactly one
 * handler reports the outcome through FireOnReceive.
 */
#region
using System;
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.Network;
using UnityEngine;
#endregion

namespace Dramevio.Common.DataManagment.Receivers
{
    public class RepetitionVocabularyByFeatureReceiver : BaseReceiver
    {
        private RepetitionVocabularyByFeatureRequest _request;
        private SyncRequestHost _host;
        private LocalizedStringsRequest.TimestepsPostData _postData;

        public RepetitionVocabularyByFeatureReceiver(params int[] featureIds) : base(true)
        {
            var response = ResponseCaching.LoadRepetitionVocabularyByFeatureFromCache(Core.AppSettings.Instance.AuthSettings.UserID);
            // When the cache holds no repetitionVocabulary, 0 is sent in place of the stored
            // timestamp.
            _request = new RepetitionVocabularyByFeatureRequest(
                response.repetitionVocabulary == null ? 0L : response.repetitionVocabularyTimestamp, featureIds);

            _host = SyncRequestHost.MergeOrCreate(
                App.Instance.ServerInfo.apiHost,
                Core.AppSettings.Instance.AuthSettings.UserID,
                Core.AppSettings.Instance.SPID,
                Core.AppSettings.Instance.API_VERSION,
                Core.AppSettings.Instance.CLOUDAPP_VERSION
                , _request);
            
            _host.OnResponseSuccess += new OnResponseHandler(OnSuccess);
            _host.OnResponseFailure += new OnResponseHandler(OnFail);
        }

        protected override void ReceiveInternal()
        {
            if (_request == null)
                FireOnReceive(true, String.Empty);
            else
            {
                _host.Execute();
            }
        }

        private void OnSuccess(IAppDataRequest sender, object r)
        {
            // The result goes through UpdateAndRetrieveFromCache, and the value that call returns
            // is what gets parsed, not the raw result. App.Instance.MapModel must already exist at
            // this point.
            var response = UpdateAndRetrieveFromCache<RepetitionVocabularyByFeatureResponse>(_request.Result);
            App.Instance.MapModel.ParseVocabularyRepetition(response);
            FireOnReceive(true, string.Empty);
        }

        private void OnFail(IAppDataRequest sender, object response)
        {
            // Failure passes the host's error text on to listeners.
            FireOnReceive(false, sender.Error);
        }
    }
}
