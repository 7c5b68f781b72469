// Stand-in for the game's backend: the account parts of sync.jsp (profile edits, joining a class).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Sync
	{
		/// <summary>ChangeUserInfoRequest: [{operation, data{nickName, birthDate}}] → results.userProfileEdits.</summary>
		private void ProfileEdits(Call call, JsonObject r)
		{
			var answers = new JsonArray();
			foreach (var edit in call.Report["userProfileEdits"] as JsonArray ?? new JsonArray())
			{
				var nick = Content.Str(edit?["data"], "nickName", null);
				var birth = Content.Str(edit?["data"], "birthDate", null);
				var ok = call.User != null && (nick == null || nick.Trim().Length > 0);
				if (ok)
					_state.Write(d =>
					{
						if (nick != null) call.User.NickName = nick;
						if (birth != null) call.User.BirthDate = birth;
					});
				answers.Add(new JsonObject { ["operation"] = edit?["operation"]?.DeepClone(), ["errorCode"] = ok ? 0 : 1, ["errorDescr"] = ok ? null : "rejected" });
			}
			Results(r)["userProfileEdits"] = answers;
		}

		/// <summary>JoinClassRequest: [{operation, classId}] → results.classEdits (errorCode 4: no such class).</summary>
		private void ClassEdits(Call call, JsonObject r)
		{
			var answers = new JsonArray();
			foreach (var edit in call.Report["classEdits"] as JsonArray ?? new JsonArray())
			{
				var id = Content.Str(edit, "classId", null);
				var c = call.User == null ? null : Account.FindClass(_state, _content, id);
				if (c != null)
					_state.Write(d => { if (!c.Members.Contains(call.UserId)) c.Members.Add(call.UserId); });
				answers.Add(new JsonObject { ["operation"] = edit?["operation"]?.DeepClone(), ["classId"] = id, ["errorCode"] = c != null ? 0 : 4 });
			}
			Results(r)["classEdits"] = answers;
		}

		private static JsonObject Results(JsonObject r)
		{
			return r["results"] as JsonObject ?? (JsonObject)(r["results"] = new JsonObject());
		}
	}
}
