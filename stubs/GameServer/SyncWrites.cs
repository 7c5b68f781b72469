// Stand-in for the game's backend: the sync.jsp sub-requests that change the state (lesson results, wallet deposits and
// withdrawals, progress blockers, the play-time setting).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Sync
	{
		/// <summary>LessonResultRequest: "LessonResults" holds base64 JSON reports; lesson reports become results, topic reports blockers.</summary>
		private void LessonResults(Call call, JsonObject r)
		{
			JsonNode lastOutro = null;
			foreach (var item in call.Report["LessonResults"] as JsonArray ?? new JsonArray())
			{
				JsonObject report;
				try
				{
					report = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(item?.ToString() ?? ""))) as JsonObject;
				}
				catch (Exception e)
				{
					Console.WriteLine("  [sync] bad lesson report: " + e.Message);
					continue;
				}
				if (report == null) continue;
				var guid = Content.Str(report, "guid", null);
				if (guid != null && _state.Read(d => d.Results.Any(x => x.Guid == guid)))
					continue; // a report sent again
				var userId = Content.Str(report, "userid", null) ?? call.UserId;
				if (_state.FindUser(userId) == null) userId = call.UserId;
				var lessonId = Content.Str(report, "dblessonid", null);
				var topicId = Content.Str(report, "topicId", null);
				if (lessonId != null)
				{
					var topic = _content.TopicOfLesson(lessonId);
					var package = Content.Str(report, "packageid", null) ?? (topic == null ? null : _content.PackageOfTopic(topic));
					var outro = report["userOutroJson"];
					if (outro != null && outro.GetValueKind() == System.Text.Json.JsonValueKind.Object) lastOutro = outro;
					var result = new LessonResult
					{
						Guid = guid,
						UserId = userId,
						LessonId = lessonId,
						TopicId = topic,
						PackageId = package,
						Points = Content.Int(report, "points"),
						Stars = Math.Max(Content.Int(report, "starsEarned"), Content.Int(report, "stars")),
						Timestamp = StateStore.NowMs,
						HasOutro = lastOutro != null && outro == lastOutro,
						Raw = report.ToJsonString()
					};
					_state.Write(d =>
					{
						d.Results.Add(result);
						if (package != null)
						{
							if (!d.PackageStarts.TryGetValue(userId, out var starts)) d.PackageStarts[userId] = starts = new Dictionary<string, long>();
							if (!starts.ContainsKey(package)) starts[package] = result.Timestamp;
						}
					});
				}
				else if (topicId != null && report.ContainsKey("topicId"))
				{
					AddBlocker(userId, topicId);
				}
				else
				{
					_state.Write(d => d.Results.Add(new LessonResult { Guid = guid, UserId = userId, Timestamp = StateStore.NowMs, Raw = report.ToJsonString() }));
				}
			}
			r["LessonResult"] = new JsonObject { ["userOutroJson"] = lastOutro?.DeepClone() };
		}

		/// <summary>WalletDeposit/WithdrawRequest: records (JSON strings) with a SHA1 checksum; each answers with the new balance or an error.</summary>
		private void Wallet(Call call, JsonObject r, string key, int sign)
		{
			var answers = new JsonArray();
			foreach (var item in call.Report[key] as JsonArray ?? new JsonArray())
			{
				JsonObject rec;
				try
				{
					rec = item is JsonObject o ? o : JsonNode.Parse(item?.ToString() ?? "") as JsonObject;
				}
				catch (Exception)
				{
					rec = null;
				}
				if (rec == null) continue;
				var transactionId = Content.Str(rec, "transactionId");
				var type = Content.Int(rec, "walletTypeId");
				var amount = Content.Int(rec, "amount");
				var party = Content.Str(rec, sign > 0 ? "source" : "destination");
				var expected = Sha1(transactionId + Content.Str(rec, "deviceId") + Content.Str(rec, "sendTimestamp") + Content.Str(rec, "timezone")
					+ type + party + Content.Str(rec, "description") + amount);
				var answer = new JsonObject { ["transactionId"] = transactionId, ["walletTypeId"] = type };
				_state.Write(d =>
				{
					if (!d.Wallets.TryGetValue(call.UserId, out var wallet)) d.Wallets[call.UserId] = wallet = new Dictionary<string, int>();
					wallet.TryGetValue(type.ToString(), out var balance);
					if (_state.FindUser(call.UserId) == null && call.UserId != "0") // "0": the game's user before sign-in (SyncRequestHost)
						Error(answer, 3, "unknown user");
					else if (!string.Equals(expected, Content.Str(rec, "checksum"), StringComparison.OrdinalIgnoreCase))
						Error(answer, 2, "bad checksum");
					else if (amount < 0)
						Error(answer, 4, "negative amount");
					else if (!d.Transactions.Add(key + ":" + transactionId))
						Error(answer, 0, "already booked");
					else if (sign < 0 && balance < amount)
					{
						d.Transactions.Remove(key + ":" + transactionId);
						Error(answer, 1, "insufficient funds");
					}
					else
					{
						balance += sign * amount;
						wallet[type.ToString()] = balance;
						Error(answer, 0, "");
					}
					answer["balance"] = balance;
				});
				answers.Add(answer);
			}
			r[key] = answers;
		}

		private static void Error(JsonObject answer, int code, string text)
		{
			answer["errorCode"] = code;
			answer["errorDescr"] = text;
		}

		private static string Sha1(string s)
		{
			return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(s)));
		}

		/// <summary>AddProgressBlockerRequest: [{packageId, topicId}] — each topic stays locked for the user's blocker length.</summary>
		private void AddBlockers(Call call, JsonObject r)
		{
			foreach (var item in call.Report["addProgressBlocker"] as JsonArray ?? new JsonArray())
				AddBlocker(call.UserId, Content.Str(item, "topicId"), Content.Str(item, "packageId", null));
		}

		private void AddBlocker(string userId, string topicId, string packageId = null)
		{
			if (!int.TryParse(topicId, out var topic)) return;
			packageId ??= _content.PackageOfTopic(topicId);
			int.TryParse(packageId, out var package);
			var user = _state.FindUser(userId);
			var length = user != null && user.BlockerDuration > 0
				? user.BlockerDuration
				: (long)(_content.Defaults["addedBlockerLength"] ?? 86400000L);
			var now = StateStore.NowMs;
			_state.Write(d =>
			{
				if (!d.Blockers.TryGetValue(userId, out var list)) d.Blockers[userId] = list = new List<Blocker>();
				list.RemoveAll(b => b.TopicId == topic);
				list.Add(new Blocker { PackageId = package, TopicId = topic, StartTimestamp = now, EndTimestamp = now + length });
			});
		}

		/// <summary>SetProgressBlockerDurationRequest: the parent's play-time setting.</summary>
		private void SetBlockerDuration(Call call, JsonObject r)
		{
			var data = call.Report["setProgressBlockerDuration"];
			var duration = (long?)data?["duration"] ?? 0;
			var dayLimit = (long?)data?["dayLimit"] ?? 0;
			_state.Write(d =>
			{
				if (d.Users.TryGetValue(call.UserId, out var u))
				{
					u.BlockerDuration = duration;
					u.BlockerDayLimit = dayLimit;
				}
			});
		}
	}
}
