// Stand-in for the game's backend: the debug "package activation date" change (UpdatePackageTimestampRequest) of the map cheats.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Sync
	{
		/// <summary>updatePackageTimestamp: {userId, packageId, timestamp (ms)} — the user's start date of learning the package.</summary>
		private void UpdatePackageTimestamp(Call call, JsonObject r)
		{
			var data = call.Report["updatePackageTimestamp"];
			var packageId = Content.Str(data, "packageId", null);
			var timestamp = (long)(data?["timestamp"] ?? 0);
			if (call.User == null || packageId == null || !_content.Packages.ContainsKey(packageId))
			{
				r["updatePackageTimestamp"] = new JsonObject { ["errorCode"] = 1 };
				return;
			}
			_state.Write(d =>
			{
				if (!d.PackageStarts.TryGetValue(call.UserId, out var starts)) d.PackageStarts[call.UserId] = starts = new Dictionary<string, long>();
				starts[packageId] = timestamp;
			});
			r["updatePackageTimestamp"] = new JsonObject { ["errorCode"] = 0 };
		}
	}
}
