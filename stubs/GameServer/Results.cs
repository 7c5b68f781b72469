// Stand-in for the game's backend: results look-ups (own best outro, top list), repetition vocabulary from the user's
// flash-card reports, the sign-in check, and sharereport.jsp (an id computed from the shared report).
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
		private List<(LessonResult Result, JsonObject Raw)> ResultsOf(Func<LessonResult, bool> which)
		{
			return _state.Read(d => d.Results.Where(which).ToList()).Select(x => (x, JsonNode.Parse(x.Raw ?? "{}") as JsonObject)).ToList();
		}

		/// <summary>GetLessonResultResponse: per asked lesson, the outro of the user's latest result that has one.</summary>
		private void OwnResults(Call call, JsonObject r)
		{
			var answer = new JsonObject();
			if (call.Report["getLessonResults"] is JsonObject wanted)
				foreach (var lesson in wanted)
				{
					var last = ResultsOf(x => x.UserId == call.UserId && x.LessonId == lesson.Key && x.HasOutro).LastOrDefault();
					if (last.Raw?["userOutroJson"] is JsonObject outro) answer[lesson.Key] = outro.DeepClone();
				}
			r["lessonResults"] = answer;
		}

		/// <summary>GetTopLessonResultResponse: every user's best points on the lesson, ranked.</summary>
		private void TopResults(Call call, JsonObject r)
		{
			var lessonId = Content.Str(call.Report["getTopLessonResults"], "lessonId", null);
			var list = new JsonArray();
			var best = ResultsOf(x => x.LessonId == lessonId).GroupBy(x => x.Result.UserId)
				.Select(g => g.OrderByDescending(x => x.Result.Points).First()).OrderByDescending(x => x.Result.Points).ToList();
			for (var i = 0; i < best.Count; i++)
			{
				var user = _state.FindUser(best[i].Result.UserId);
				list.Add(new JsonObject
				{
					["userId"] = best[i].Result.UserId,
					["name"] = user?.NickName ?? user?.UserName ?? "",
					["photourl"] = user?.PhotoUrl ?? "",
					["points"] = best[i].Result.Points,
					["maxpoints"] = Content.Int(best[i].Raw, "maxpoints"),
					["score"] = Content.Int(best[i].Raw, "score"),
					["rank"] = i + 1,
					["own"] = best[i].Result.UserId == call.UserId
				});
			}
			r["lessonTopResults"] = list;
		}

		/// <summary>RepetitionVocabularyByFeatureResponse: per feature and word, the scores of the user's flash-card reports.</summary>
		private void RepetitionVocabulary(Call call, JsonObject r)
		{
			var features = new JsonObject();
			var reports = ResultsOf(x => x.UserId == call.UserId).Where(x => x.Raw?["words"] is JsonArray && x.Raw["featureid"] != null).ToList();
			foreach (var f in call.FeatureIds)
			{
				var words = new JsonObject();
				foreach (var w in reports.Where(x => Content.Str(x.Raw, "featureid") == f).SelectMany(x => x.Raw["words"].AsArray().Select(n => (n, x.Result.Timestamp))).GroupBy(x => Content.Str(x.n, "id")))
				{
					var scores = w.Select(x => Content.Int(x.n, "score")).ToList();
					words[w.Key] = new JsonObject
					{
						["lastASRScore"] = scores.Last(),
						["avgASRScore"] = (int)scores.Average(),
						["successCount"] = w.Count(x => Content.Int(x.n, "success") > 0),
						["failCount"] = w.Count(x => Content.Int(x.n, "success") == 0),
						["timestamp"] = w.Max(x => x.Timestamp)
					};
				}
				features[f] = new JsonObject { ["words"] = words };
			}
			r["repetitionVocabulary"] = new JsonObject { ["features"] = features, ["updateCount"] = reports.Count, ["lastFlashCardTimestamp"] = reports.Count > 0 ? reports.Max(x => x.Result.Timestamp) : 0 };
			r["repetitionVocabularyTimestamp"] = StateStore.NowMs;
		}

		/// <summary>CheckSignInResponse: 0 = no such user, 1 = signed in, 2 = signed in elsewhere since (not the user's latest sign-in).</summary>
		private void CheckSignIn(Call call, JsonObject r)
		{
			r["checkSignInStatus"] = call.User == null ? 0 : call.User.SigninId != null && call.Arg("checkSignInId") != call.User.SigninId ? 2 : 1;
		}
	}

	public static class Sharing
	{
		/// <summary>sharereport.jsp: the shareSessionId of the posted (base64 JSON) report, or null for other paths.</summary>
		public static Reply Handle(string path, Dictionary<string, string> form)
		{
			if (path != "/service/sharereport.jsp") return null;
			if (!form.TryGetValue("report", out var report) || string.IsNullOrEmpty(report))
				return Reply.Json(Handlers.Fail("no report"));
			var resp = Handlers.Success();
			resp["shareSessionId"] = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(report))).Substring(0, 16).ToLowerInvariant();
			return Reply.Json(resp);
		}
	}
}
