// Stand-in for the game's backend: the start-up paths (SPID info, manifest, media files) and the answers they compute from the content and the state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>What a handler answers: a status, a content type and a body.</summary>
	public sealed class Reply
	{
		public int Status = 200;
		public string ContentType = "application/json; charset=utf-8";
		public byte[] Body = Array.Empty<byte>();

		private static readonly System.Text.Json.JsonSerializerOptions _jsonOptions = new System.Text.Json.JsonSerializerOptions
		{
			Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		public static Reply Json(JsonNode node, int status = 200)
		{
			return new Reply { Status = status, Body = System.Text.Encoding.UTF8.GetBytes(node.ToJsonString(_jsonOptions)) };
		}

		public static Reply Bytes(byte[] body, string contentType)
		{
			return new Reply { Body = body, ContentType = contentType };
		}

		public static Reply NotFound(string what)
		{
			return new Reply { Status = 404, ContentType = "text/plain; charset=utf-8", Body = System.Text.Encoding.UTF8.GetBytes("not found: " + what) };
		}
	}

	public sealed class Handlers
	{
		private static readonly Regex _manifestPath = new Regex(@"/(\d+)/([A-Za-z0-9]+)/manifest\.json$", RegexOptions.Compiled);

		private readonly Content _content;
		private readonly StateStore _state;
		private readonly Sync _sync;

		public Handlers(Content content, StateStore state)
		{
			_content = content;
			_state = state;
			_sync = new Sync(content, state);
		}

		public Reply Handle(string method, string path, IQueryCollection query, Dictionary<string, string> form)
		{
			switch (path)
			{
				case "/service/getSpidInfo.jsp":
					return SpidInfo(query["spid"]);
				case "/service/sync.jsp":
					return Reply.Json(_sync.Answer(query, form));
			}

			if (Sharing.Handle(path, form) is Reply shared) return shared;
			if (Account.Handle(_state, _content, path, query, form) is Reply account) return account;
			var m = _manifestPath.Match(path);
			if (m.Success)
				return Manifest(m.Groups[1].Value, m.Groups[2].Value);

			if (Desk.Handle(_content, _state, path, query, form) is Reply desk) return desk;
			if (AppUpdate.Handle(_content, path) is Reply update) return update;
			if (Video.Handle(path) is Reply video) return video;
			var file = _content.MediaFileOf(path);
			if (file != null)
				return Media.Placeholder(file);

			return Reply.NotFound(path);
		}

		/// <summary>Base fields every answer carries.</summary>
		public static JsonObject Success()
		{
			return new JsonObject
			{
				["result"] = "success",
				["serverTime"] = StateStore.NowMs,
				["serverProcessingTime"] = 0
			};
		}

		public static JsonObject Fail(string error, int code = 1)
		{
			return new JsonObject
			{
				["result"] = "fail",
				["serverTime"] = StateStore.NowMs,
				["serverProcessingTime"] = 0,
				["errorCode"] = code,
				["errorDescription"] = error
			};
		}

		/// <summary>getSpidInfo.jsp: the SPID's hosts (all pointing at this stand-in), languages, demo user and speech time-outs.</summary>
		private Reply SpidInfo(string spid)
		{
			var spidNode = spid == null ? null : _content.Spids[spid];
			if (spidNode == null)
				return Reply.Json(Fail("unknown spid " + spid));

			var resp = Success();
			resp["Languages"] = LanguagesOf(spidNode);
			resp["serverInfo"] = ServerInfo(spid, false);
			var demo = spidNode["demoUser"];
			var demoUser = _state.DemoUser(spid, Content.Str(demo, "userName", "demo" + spid), Content.Str(demo, "password", "demo"));
			resp["demoUser"] = new JsonObject { ["userId"] = demoUser.Id, ["userName"] = demoUser.UserName };
			resp["timeout"] = new JsonObject
			{
				["TIMEOUT_SINGLEWORD"] = Content.Str(_content.Defaults, "timeoutSingleWord", "5000"),
				["TIMEOUT_MULTIWORD"] = Content.Str(_content.Defaults, "timeoutMultiWord", "8000")
			};
			return Reply.Json(resp);
		}

		public JsonArray LanguagesOf(JsonNode spidNode)
		{
			var locales = Content.Strings_(spidNode?["languages"]);
			var result = new JsonArray();
			foreach (var lang in _content.Languages)
				if (locales.Count == 0 || locales.Contains(Content.Str(lang, "locale")))
					result.Add(new JsonObject { ["name"] = Content.Str(lang, "name"), ["locale"] = Content.Str(lang, "locale") });
			return result;
		}

		/// <summary>Server info of a SPID: the getSpidInfo form (ServerInfoData) or the sync form (ServerInfoResponseData, with languages and image folders).</summary>
		public JsonObject ServerInfo(string spid, bool extended)
		{
			var spidNode = (spid == null ? null : _content.Spids[spid]) ?? _content.Spids.First().Value;
			if (spid == null || _content.Spids[spid] == null) spid = _content.Spids.First().Key;
			var hosts = _content.Hosts;
			string Host(string name) => Content.Str(spidNode["hosts"], name, null) ?? Content.Str(hosts, name);

			var info = new JsonObject
			{
				["Id"] = spid,
				["Name"] = Content.Str(spidNode, "name"),
				["Partner"] = Content.Str(spidNode, "partner"),
				["apiHost"] = Host("apiHost"),
				["snsHost"] = Host("snsHost"),
				["defaultUserLanguage"] = Content.Str(spidNode, "defaultUserLanguage", "en_US"),
				["isDefault"] = Content.Bool(spidNode, "isDefault") ? "1" : "0",
				["mediaHost"] = Host("mediaHost"),
				["qasarHost"] = Host("qasarHost"),
				["reportHost"] = Host("reportHost"),
				["qasarURL"] = Host("qasarURL"),
				["videoHost"] = Host("videoHost")
			};
			if (extended)
			{
				info.Remove("snsHost");
				info.Remove("reportHost");
				info["result"] = "success";
				info["languages"] = LanguagesOf(spidNode);
				var folders = _content.Root["imageFolders"];
				info["imageFolders"] = new JsonObject
				{
					["topicImagesFolder2"] = Content.Str(folders, "topicImagesFolder2"),
					["topicImagesType2"] = Content.Str(folders, "topicImagesType2"),
					["assetTPIconsFolder"] = Content.Str(folders, "assetTPIconsFolder")
				};
			}
			return info;
		}

		/// <summary>{ver}/{platform}/manifest.json: the resource keys of every asset set × intMode the content uses, and of the mini-games.</summary>
		private Reply Manifest(string version, string platform)
		{
			if (version != _content.ContentVersion.ToString())
				return Reply.NotFound("no content version " + version);

			var assetSets = new JsonObject();
			foreach (var topic in _content.Topics)
				foreach (var lessonId in Content.Strings_(topic.Value["lessons"]))
				{
					var lesson = _content.Lessons[lessonId];
					if (lesson == null) continue;
					var key = Content.Str(lesson, "assetSetId") + "_" + Content.Str(lesson, "intMode");
					if (assetSets.ContainsKey(key)) continue;
					var list = new JsonArray();
					foreach (var r in _content.ResourcesForAssetSet(topic.Key, Content.Str(lesson, "assetSetId"), Content.Str(lesson, "intMode")))
						list.Add(r);
					assetSets[key] = list;
				}
			return Reply.Json(new JsonObject
			{
				["assetSetResources"] = assetSets,
				["minigameResources"] = _content.Minigames.DeepClone()
			});
		}
	}
}
