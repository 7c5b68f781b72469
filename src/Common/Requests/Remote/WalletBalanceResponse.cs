namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Core;
	using Newtonsoft.Json;

	/// <summary>
	/// Balance reply: a required list pairing each wallet type id with an amount; if the list is
	/// absent, parsing fails and Result is null.
	/// </summary>
	public class WalletBalanceResponse : DataResponse
	{
		[JsonProperty(Required = Required.Always)] public List<WalletBalanceRecord> walletBalanceTypes;

		public class WalletBalanceRecord
		{
			public int amount;
			public int walletTypeId;
		}

	}
}
