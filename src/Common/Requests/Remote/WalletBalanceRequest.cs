/*
 * Requests wallet balances by sending the wallet type ids as one comma-separated GET argument.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Requests.Core;

	public class WalletBalanceRequest : SyncRequest<WalletBalanceResponse>
	{
		private List<int> _wallets;

		public WalletBalanceRequest(List<int> wallets)
		{
			_wallets = wallets;
		}

		public override Dictionary<string, string> CollectGetArgs()
		{
			string wallets = string.Empty;
			if(_wallets.Count > 0)
			{
				wallets += _wallets[0];
				// The loop header does the appending, so [3, 7, 9] gives "3,7,9", and an empty
				// list sends an empty value.
				for(int i = 1; i < _wallets.Count; wallets += "," + _wallets[i], i++) ;
			}
			return new Dictionary<string, string>
			{
				{"walletBalanceTypes",wallets}
			};
		}
	}
}
