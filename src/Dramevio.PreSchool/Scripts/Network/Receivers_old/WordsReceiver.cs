using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool.Network {
    public class WordsReceiver : SyncReceiver {
        WordsRequest _request;

        public WordsReceiver(List<string> wordIds) {
            _request = new WordsRequest(wordIds.Distinct().ToDictionary(id => id,
                id => LocalDbManager.GetResponseTimestamp<DbTableModelWords>(id).ToString()));
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal() {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response) {
            App.Instance.MapModel.ParseWords(UpdateAndRetrieveFromCache(_request.Result));
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response) {
            FireOnReceive(false, sender.Error);
        }
    }
}
