/*
 * Sends wallet deposits through the sync call. Each record gets a SHA-1 checksum over its fields
 * and is serialized to its own JSON string. Those strings are gathered into a walletDeposit list,
 * which is serialized again and posted under the key walletDeposit.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Linq;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using System.Text;
	using Core;
	using Dramevio.Common.Utils;

	public class WalletDepositRequest : SyncRequest<WalletDepositResponse>
	{
		private WalletDepositPost _postData;

		public WalletDepositRequest(IEnumerable<WalletDepositRecord> data)
		{
			// The records are copied into an array here, but checksums are computed only when
			// CollectPostArgs runs.
			_postData = new WalletDepositPost(data);
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			return new Dictionary<string, string>
			{
				{"walletDeposit",_postData.GetEncoded()}
			};
		}

		public class WalletDepositPost
		{
			public WalletDepositRecord[] WalletDepositRecordsArray;

			public WalletDepositPost(){}

			public WalletDepositPost(IEnumerable<WalletDepositRecord> walletDepositRecords)
			{
				WalletDepositRecordsArray = walletDepositRecords.ToArray();
			}

			public string GetEncoded()
			{
				WalletDepositPostData postData = new WalletDepositPostData();

				// Each record goes in as a JSON string, so the outer JSON holds escaped strings
				// rather than nested objects.
				foreach(var data in WalletDepositRecordsArray)
				{
					// The checksum must be set before serializing, because the private checksum
					// field is written out through JsonProperty.
					data.CalcChecksum();
					string encoded = Utils.Json.SerializeToString(data, true);
					postData.walletDeposit.Add(encoded);
				}

				var res = Utils.Json.SerializeToString(postData, true);
				UnityEngine.Debug.Log(res);
				return res;
			}

			public class WalletDepositPostData
			{
				public List<string> walletDeposit;

				public WalletDepositPostData()
				{
					walletDeposit = new List<string>();
				}
			}
		}

		public class WalletDepositRecord
		{
			public string transactionId;
			public string deviceId;
			public long sendTimestamp;
			public string timezone;
			public int walletTypeId;
			public string source;
			public string description;
			public int amount;
			[Newtonsoft.Json.JsonProperty] private string checksum;

			public WalletDepositRecord()
			{
				
			}

			public void CalcChecksum()
			{
				StringBuilder buffer = new StringBuilder();
				buffer.Append(transactionId);
				buffer.Append(deviceId);
				buffer.Append(sendTimestamp);
				buffer.Append(timezone);
				buffer.Append(walletTypeId);
				buffer.Append(source);
				buffer.Append(description);
				buffer.Append(amount);
				// The fields are joined in a fixed order with no separator, and null strings add
				// nothing; for example transactionId "t1", deviceId "d", sendTimestamp 5 and
				// amount 10 contribute "t1d5" plus the middle fields plus "10".
				var hash = new System.Security.Cryptography.SHA1Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(buffer.ToString()));
				// Each byte becomes two lowercase hex digits, giving a 40-character string.
				checksum = string.Join(string.Empty, hash.Select(b => b.ToString("x2")).ToArray());
			}
		}
	}
}
