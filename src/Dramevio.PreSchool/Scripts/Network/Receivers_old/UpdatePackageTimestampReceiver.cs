using System;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool.Network
{
    public class UpdatePackageTimestampReceiver : SyncReceiver
    {
        public UpdatePackageTimestampReceiver(DateTime startDate, string userId, string packageId)
        {
            long timestamp = new DateTimeOffset(DateTime.SpecifyKind(startDate, DateTimeKind.Local)).ToUnixTimeMilliseconds();
            PushToSyncRequest(new UpdatePackageTimestampRequest(userId, packageId, timestamp));
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
