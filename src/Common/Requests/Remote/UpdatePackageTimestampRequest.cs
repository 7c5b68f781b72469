namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using Core;

	public class UpdatePackageTimestampRequest : SyncRequest<DataResponse>
	{
		private readonly UpdatePackageTimestampData _data;

		public UpdatePackageTimestampRequest(string userId, string packageId, long timestamp)
		{
			_data = new UpdatePackageTimestampData { userId = userId, packageId = packageId, timestamp = timestamp };
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			return new Dictionary<string, string>
			{
				{"updatePackageTimestamp", Utils.Json.SerializeToString(new Dictionary<string, object> {{"updatePackageTimestamp", _data}}, true)}
			};
		}

		public class UpdatePackageTimestampData
		{
			public string userId;
			public string packageId;
			public long timestamp;
		}
	}
}
