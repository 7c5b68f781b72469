namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;

	/// <summary>
	/// Withdrawal reply: one result per transaction with its balance, error code and text,
	/// transaction id and wallet type.
	/// </summary>
	public class WalletWithdrawResponse : DataResponse
	{
		public List<TransactionResult> walletWithdraw;
		
		public class TransactionResult
		{
			public int balance;
			public int errorCode;
			public string errorDescr;
			public string transactionId;
			public int walletTypeId;
		}
	}
}
