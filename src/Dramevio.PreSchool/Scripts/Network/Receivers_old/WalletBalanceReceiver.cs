using System.Collections.Generic;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool.Network
{
    public class WalletBalanceReceiver : SyncReceiver
    {
        private readonly WalletBalanceRequest _request = new WalletBalanceRequest(new List<int> { Wallet.STARS_WALLET_TYPE });

        public WalletBalanceReceiver()
        {
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            var record = _request.Result == null ? null : _request.Result.walletBalanceTypes.Find(r => r.walletTypeId == Wallet.STARS_WALLET_TYPE);
            if (record == null)
            {
                FireOnReceive(false, "No stars wallet balance");
                return;
            }
            Wallet.Instance.SetBalance(record.amount);
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
