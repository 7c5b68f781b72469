/*
 * Base for receivers that send their work through a shared sync request to the API host.
 * Subclasses call PushToSyncRequest with their requests, which merges them into an existing
 * SyncRequestHost or creates one. They then receive the outcome through the two overridable hooks.
 */
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class SyncReceiver : BaseReceiver
    {
        protected SyncRequestHost _syncRequest;

        public SyncReceiver() : base(true)
        {
        }

        public override long DownloadedBytes
        {
            get
            {
                // Reports zero until PushToSyncRequest has run.
                if (_syncRequest == null) return 0;
                return _syncRequest.Downloaded;
            }
        }

        protected virtual void OnResponseSuccess(IAppDataRequest sender, object response)
        {
        }

        protected virtual void OnResponseFailure(IAppDataRequest sender, object response)
        {
        }

        protected void PushToSyncRequest(params ISyncRequest[] requests)
        {
            _syncRequest = SyncRequestHost.MergeOrCreate(UnitySingleton<App>.Instance.ServerInfo.apiHost,
                AppSettings.Instance.AuthSettings.UserID,
                AppSettings.Instance.SPID,
                AppSettings.Instance.API_VERSION,
                AppSettings.Instance.CLOUDAPP_VERSION,
                requests);
            // Handlers are attached to whichever host MergeOrCreate returned, so the hooks fire
            // for that host's responses.
            _syncRequest.OnResponseSuccess += OnResponseSuccess;
            _syncRequest.OnResponseFailure += OnResponseFailure;
        }
    }
}
