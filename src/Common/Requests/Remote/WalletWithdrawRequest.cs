/*
 * Sends wallet withdrawals through the sync call. Each record gets a SHA-1 checksum over its
 * fields, and is serialized to a string inside a walletWithdraw list. That list is serialized
 * again and posted under the key walletWithdraw.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Linq;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using System.Text;
	using Core;
	using Dramevio.Common.Utils;

	public class WalletWithdrawRequest : SyncRequest<WalletWithdrawResponse>
	{
		private WalletWithdrawPost _postData;

		public WalletWithdrawRequest(IEnumerable<WalletWithdrawRecord> data)
		{
			_postData = new WalletWithdrawPost(data);
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			return new Dictionary<string, string>
			{
				{"walletWithdraw",_postData.GetEncoded()}
			};
		}

		/// <summary>
		/// Mirrors the deposit post but for withdrawals, using destination instead of source in
		/// both the record and the checksum.
		/// </summary>
		public class WalletWithdrawPost
		{
			public WalletWithdrawRecord[] WalletWithdrawRecordsArray;

			public WalletWithdrawPost(){}

			public WalletWithdrawPost(IEnumerable<WalletWithdrawRecord> walletWithdrawRecords)
			{
				WalletWithdrawRecordsArray = walletWithdrawRecords.ToArray();
			}

			/// <summary>
			/// Each record's checksum is computed first, then the record is serialized to a string
			/// and added to the walletWithdraw list, which is itself serialized once more.
			/// </summary>
			public string GetEncoded()
			{
				WalletWithdrawPostData postData = new WalletWithdrawPostData();

				foreach(var data in WalletWithdrawRecordsArray)
				{
					data.CalcChecksum();
					string encoded = Utils.Json.SerializeToString(data, true);
					postData.walletWithdraw.Add(encoded);
				}

				var res = Utils.Json.SerializeToString(postData, true);
				UnityEngine.Debug.Log(res);
				return res;
			}

			public class WalletWithdrawPostData
			{
				public List<string> walletWithdraw;

				public WalletWithdrawPostData()
				{
					walletWithdraw = new List<string>();
				}
			}
		}

		public class WalletWithdrawRecord
		{
			public string transactionId;
			public string deviceId;
			public long sendTimestamp;
			public string timezone;
			public int walletTypeId;
			public string destination;
			public string description;
			public int amount;
			[Newtonsoft.Json.JsonProperty] private string checksum;

			public WalletWithdrawRecord()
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
				buffer.Append(destination);
				buffer.Append(description);
				buffer.Append(amount);
				// The hash input joins the fields in the order appended above with no separator,
				// so moving or adding a field changes every checksum.
				var hash = new System.Security.Cryptography.SHA1Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(buffer.ToString()));
				// Each byte becomes two lowercase hex digits, giving a 40-character string.
				checksum = string.Join(string.Empty, hash.Select(b => b.ToString("x2")).ToArray());
			}
		}
	}
}
