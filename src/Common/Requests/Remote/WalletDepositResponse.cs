namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;

	/// <summary>
	/// Deposit reply: one result per transaction with its balance, error code and text, transaction
	/// id and wallet type.
	/// </summary>
	public class WalletDepositResponse : DataResponse
	{
		public List<TransactionResult> walletDeposit;
		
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
