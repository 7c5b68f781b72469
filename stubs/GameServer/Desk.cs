// Stand-in for the game's backend: dashboards (computed from the recorded results), class edits, dashboard report files,
// store orders and payments (always unpaid) and licence activation (always refused).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Desk
	{
		private static readonly ConcurrentDictionary<string, string> _reports = new ConcurrentDictionary<string, string>();

		/// <summary>The answer for a desk path, or null when the path is not one of them.</summary>
		public static Reply Handle(Content content, StateStore state, string path, IQueryCollection q, Dictionary<string, string> form)
		{
			switch (path)
			{
				case "/service/getFeaturedUserDashboardData2.jsp":
					return Reply.Json(Dashboard(content, state, q));
				case "/service/getUserId.jsp":
					var user = state.FindUserByName(q["username"]);
					return Reply.Json(user == null ? Handlers.Fail("no such user") : With(Handlers.Success(), "userId", user.Id, "nickName", user.NickName));
				case "/reportServices/createReport.jsp":
					var id = Guid.NewGuid().ToString("N");
					_reports[id] = form.TryGetValue("data", out var data) ? Encoding.UTF8.GetString(Convert.FromBase64String(data)) : "";
					return Reply.Json(With(Handlers.Success(), "userId", id));
				case "/reportServices/getReportFile.jsp":
					return _reports.TryGetValue(q["fileName"].ToString(), out var report)
						? Reply.Bytes(Encoding.UTF8.GetBytes(report), "application/octet-stream") : Reply.NotFound("report");
				case "/service/getPackagePayment2.jsp":
					return Reply.Json(PackagePayment(content, q["packageId"], q["platform"]));
				case "/service/order.jsp":
					return Reply.Json(With(Handlers.Success(), "orderId", Guid.NewGuid().ToString("N")));
				case "/service/PayResult.jsp":
				case "/service/closeOrder.jsp":
					Console.WriteLine("  [store] order " + (q["OrderId"].ToString() + q["orderId"]) + ": no payment received");
					return Reply.Json(Refusal(new JsonObject { ["Result"] = "Fail", ["ErrorDescription"] = "payment not received" }));
				case "/service/activateLicense.jsp":
				case "/service/activateLicense2.jsp":
					return Reply.Json(Refusal(new JsonObject { ["Result"] = "Fail", ["ErrorCode"] = "1", ["Description"] = "licence key not found" }));
			}
			return null;
		}

		private static JsonObject With(JsonObject o, params string[] kv)
		{
			for (var i = 0; i < kv.Length; i += 2) o[kv[i]] = kv[i + 1];
			return o;
		}

		/// <summary>A refusal the client reads from "Result"; the request itself succeeded, so the lower-case "result" comes after it.</summary>
		private static JsonObject Refusal(JsonObject o)
		{
			foreach (var kv in Handlers.Success()) o[kv.Key] = kv.Value?.DeepClone();
			return o;
		}

		private static JsonObject PackagePayment(Content content, string packageId, string platform)
		{
			if (packageId == null || content.Packages[packageId] == null)
				return Handlers.Fail("unknown package " + packageId);
			var vendor = platform == "iOS" ? "Apple Store" : platform == "Android" ? "Google Play" : "Web";
			var periods = new JsonArray();
			foreach (var option in content.Root["paymentOptions"]?.AsArray() ?? new JsonArray())
				periods.Add(new JsonObject
				{
					["optionId"] = Content.Str(option, "optionId"),
					["validDays"] = Content.Str(option, "validDays"),
					["price"] = Content.Str(option, "price"),
					["Vendors"] = new JsonArray(new JsonObject { ["venderId"] = "1", ["venderName"] = vendor, ["itemId"] = "package_" + packageId + "_" + Content.Str(option, "optionId") })
				});
			var resp = Handlers.Success();
			resp["packageName"] = Content.Str(content.Packages[packageId]["name"], "en_US");
			resp["PaymentTypes"] = new JsonArray(new JsonObject { ["Name"] = vendor, ["ValidityPeriods"] = periods });
			return resp;
		}

		/// <summary>getFeaturedUserDashboardData2.jsp: summary, attendance, ASR and rankings of the user's class over the date range, from the recorded results.</summary>
		private static JsonObject Dashboard(Content content, StateStore state, IQueryCollection q)
		{
			var userId = q["userId"].ToString();
			var packageId = q["packageId"].ToString();
			var all = string.IsNullOrEmpty(packageId) || packageId == "all";
			var from = Day(q["dateStart"], DateTime.UtcNow.Date);
			var to = Day(q["dateEnd"], from).AddDays(1);
			var classes = state.Read(d => d.Classes.Values.Where(c => c.TeacherId == userId || c.Members.Contains(userId)).ToList());
			var cls = classes.FirstOrDefault(c => c.Id == q["classId"]) ?? classes.FirstOrDefault();
			var userIds = cls == null ? new List<string> { userId } : cls.Members.Union(new[] { userId }).ToList();
			var results = state.Read(d => d.Results.Where(r => r.LessonId != null && userIds.Contains(r.UserId) && (all || r.PackageId == packageId)
				&& r.Timestamp >= Ms(from) && r.Timestamp < Ms(to)).ToList());
			var mine = results.Where(r => r.UserId == userId).ToList();

			var topics = content.Packages.Where(p => all || p.Key == packageId).SelectMany(p => Content.Strings_(p.Value["topics"])).ToList();
			var lessons = topics.SelectMany(t => Content.Strings_(content.Topics[t]?["lessons"])).ToList();
			var speaking = lessons.Where(l => Content.Str(content.Lessons[l], "lessonSection") == "speaking").ToList();
			var doneLessons = mine.Where(r => r.Stars > 0).Select(r => r.LessonId).ToHashSet();
			var doneTopics = mine.Where(r => r.Stars > 0 && Content.Str(content.Lessons[r.LessonId], "lessonSection") != "speaking").Select(r => r.TopicId).ToHashSet();
			var days = (int)Math.Max(1, (to - from).TotalDays);

			var progress = new JsonObject();
			foreach (var p in content.Packages.Where(p => all || p.Key == packageId))
			{
				var pl = Content.Strings_(p.Value["topics"]).SelectMany(t => Content.Strings_(content.Topics[t]?["lessons"])).ToList();
				progress[p.Key] = (pl.Count == 0 ? 0 : pl.Count(doneLessons.Contains) * 100 / pl.Count).ToString();
			}

			var asr = new JsonObject();
			var levels = new[] { "lowDifficulty", "middleDifficulty", "highDifficulty" };
			for (var i = 0; i < 3; i++)
			{
				var scores = mine.Where(r => Content.Str(Raw(r), "asrDiff", "0") == i.ToString()).SelectMany(r => Scores(Raw(r))).ToList();
				asr[levels[i]] = new JsonObject
				{
					["totalTimes"] = scores.Count.ToString(),
					["good"] = scores.Count(s => s >= 80).ToString(),
					["moderate"] = scores.Count(s => s >= 60 && s < 80).ToString(),
					["fair"] = scores.Count(s => s >= 40 && s < 60).ToString(),
					["poor"] = scores.Count(s => s < 40).ToString()
				};
			}

			var users = new JsonObject();
			foreach (var id in userIds)
			{
				var u = state.FindUser(id);
				users[id] = new JsonObject { ["name"] = u?.NickName ?? id, ["username"] = u?.UserName ?? id, ["icon"] = u?.PhotoUrl ?? "" };
			}
			var classNodes = new JsonObject();
			foreach (var c in classes) classNodes[c.Id] = new JsonObject { ["name"] = c.Name };

			var data = new JsonObject
			{
				["summary"] = new JsonObject
				{
					["result"] = new JsonObject
					{
						["points"] = mine.Sum(r => r.Points).ToString(),
						["stars"] = mine.Sum(r => r.Stars).ToString(),
						["learnedWords"] = WordsOf(content, doneTopics).ToString(),
						["learnedWordsTotal"] = WordsOf(content, topics).ToString(),
						["learnedDialogs"] = speaking.Count(doneLessons.Contains).ToString(),
						["learnedDialogsTotal"] = speaking.Count.ToString()
					},
					["attendance"] = new JsonObject
					{
						["useDateFilter"] = true,
						["periodOfLearning"] = days,
						["durationOfLearning"] = mine.Select(r => DateTimeOffset.FromUnixTimeMilliseconds(r.Timestamp).UtcDateTime.Date).Distinct().Count(),
						["frequency"] = (mine.Count / (double)days).ToString("0.##", CultureInfo.InvariantCulture),
						["totalAttendance"] = mine.Count
					},
					["progressByPackage"] = new JsonObject { ["values"] = progress }
				},
				["asrLevelAnalysis"] = asr,
				["ranking"] = new JsonObject
				{
					["byDuration"] = Ranking(userIds, results, rs => rs.Sum(r => Content.Int(Raw(r), "lessontime"))),
					["byTotalPoints"] = Ranking(userIds, results, rs => rs.Sum(r => r.Points)),
					["byProgress"] = Ranking(userIds, results, rs => rs.Where(r => r.Stars > 0).Select(r => r.LessonId).Distinct().Count()),
					["byStars"] = Ranking(userIds, results, rs => rs.Sum(r => r.Stars))
				}
			};
			var resp = Handlers.Success();
			resp["users"] = users;
			resp["classes"] = classNodes;
			resp["classId"] = cls?.Id ?? "";
			resp["featureDashboardData"] = new JsonObject { [q["featureIds"].ToString().Split(',')[0] is var f && f != "" ? f : content.DefaultFeatureId] = data };
			return resp;
		}

		/// <summary>Rank ("1" = best) → user and value, over every user of the class.</summary>
		private static JsonObject Ranking(List<string> userIds, List<LessonResult> results, Func<IEnumerable<LessonResult>, long> value)
		{
			var values = new JsonObject { ["useDateFilter"] = true };
			var ranked = new JsonObject();
			var rank = 0;
			foreach (var u in userIds.Select(u => (u, v: value(results.Where(r => r.UserId == u)))).OrderByDescending(x => x.v).ThenBy(x => x.u))
				ranked[(++rank).ToString()] = new JsonObject { ["userId"] = u.u, ["value"] = u.v.ToString() };
			values["values"] = ranked;
			return values;
		}

		private static int WordsOf(Content content, IEnumerable<string> topics)
		{
			return topics.Where(t => t != null).SelectMany(t => (content.Topics[t]?["assetSets"] as JsonObject ?? new JsonObject()).SelectMany(s => Content.Strings_(s.Value))).Distinct().Count();
		}

		private static JsonNode Raw(LessonResult r)
		{
			return r.Raw == null ? null : JsonNode.Parse(r.Raw);
		}

		private static IEnumerable<int> Scores(JsonNode raw)
		{
			return (raw?["tryscores"] as JsonArray ?? new JsonArray()).Select(s => (int)s);
		}

		private static DateTime Day(string s, DateTime fallback)
		{
			return DateTime.TryParseExact(s ?? "", "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : fallback;
		}

		private static long Ms(DateTime d)
		{
			return new DateTimeOffset(d, TimeSpan.Zero).ToUnixTimeMilliseconds();
		}
	}

	public sealed partial class Sync
	{
		private static readonly string[] _teacherOps = { "createClass", "editClass", "deleteClass" };

		/// <summary>ClassEditRequest ("classEdits"): create, edit or delete a class (only its teacher may change it); answers over the join answers.</summary>
		private void TeacherClassEdits(Call call, JsonObject r)
		{
			var edits = call.Report["classEdits"] as JsonArray ?? new JsonArray();
			var answers = r["results"]?["classEdits"] as JsonArray;
			for (var i = 0; i < edits.Count; i++)
			{
				var e = edits[i];
				var op = Content.Str(e, "operation");
				var n = Array.IndexOf(_teacherOps, op) >= 0 ? Array.IndexOf(_teacherOps, op) : int.TryParse(op, out var k) && k >= 1 && k <= 3 ? k - 1 : -1;
				if (n < 0 || answers == null || i >= answers.Count) continue;
				var edit = e.DeepClone().AsObject();
				var classId = Content.Str(e, "classId", null);
				var students = Content.Strings_(e["students"]);
				var error = _state.Write(d =>
				{
					if (n == 0)
					{
						var c = new StudyClass { Id = (d.NextClassId++).ToString(), Name = Content.Str(e, "className"), TeacherId = call.UserId, Members = students };
						d.Classes[c.Id] = c;
						edit["classId"] = c.Id;
						return null;
					}
					if (classId == null || !d.Classes.TryGetValue(classId, out var cls)) return "no such class";
					if (cls.TeacherId != call.UserId) return "not the class's teacher";
					if (n == 2) d.Classes.Remove(classId);
					else
					{
						cls.Name = Content.Str(e, "className", cls.Name);
						if (e["students"] != null) cls.Members = students;
					}
					return null;
				});
				edit["errorCode"] = error == null ? 0 : 1;
				edit["errorDescr"] = error ?? "";
				answers[i] = edit;
			}
		}
	}
}
