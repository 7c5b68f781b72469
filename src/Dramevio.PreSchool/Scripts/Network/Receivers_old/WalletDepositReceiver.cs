using System;
using System.Collections.Generic;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    public class WalletDepositReceiver : SyncReceiver
    {
        private readonly WalletDepositRequest _request;

        public WalletDepositReceiver(int amount)
        {
            _request = new WalletDepositRequest(new List<WalletDepositRequest.WalletDepositRecord>
            {
                new WalletDepositRequest.WalletDepositRecord
                {
                    transactionId = Guid.NewGuid().ToString(),
                    deviceId = AppSettings.Instance.AuthSettings.DeviceID,
                    sendTimestamp = (long)Timestamp.NowMilliseconds,
                    timezone = TimeZoneInfo.Local.Id,
                    walletTypeId = Wallet.STARS_WALLET_TYPE,
                    source = "app",
                    description = "stars",
                    amount = amount
                }
            });
            PushToSyncRequest(_request);
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            var result = _request.Result == null || _request.Result.walletDeposit == null ? null : _request.Result.walletDeposit.Find(r => r.walletTypeId == Wallet.STARS_WALLET_TYPE);
            if (result == null || result.errorCode != 0)
            {
                FireOnReceive(false, result == null ? "No deposit result" : result.errorDescr);
                return;
            }
            Wallet.Instance.SetBalance(result.balance);
            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}
