using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool.Network
{
    public class AddProgressBlockerReceiver : SyncReceiver
    {
        public AddProgressBlockerReceiver(string topicId)
        {
            var data = new AddProgressBlockerRequest.AddProgressBlockerDataList();
            data.addProgressBlocker.Add(new AddProgressBlockerRequest.AddProgressBlockerData
            {
                packageId = int.Parse(App.Instance.MapModel.GetPackageByTopic(topicId).Id),
                topicId = int.Parse(topicId)
            });
            PushToSyncRequest(new AddProgressBlockerRequest(data));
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
