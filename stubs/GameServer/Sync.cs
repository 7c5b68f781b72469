// Stand-in for the game's backend: /service/sync.jsp, the batched request. Each sub-request shows itself by a GET argument
// (e.g. serverInfoTimestamp) or a key of the POSTed "report" object (e.g. getTopics); the answer is one JSON object holding
// every sub-answer's fields side by side, since the client reads each typed response from the same text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public sealed partial class Sync
	{
		private readonly Content _content;
		private readonly StateStore _state;

		public Sync(Content content, StateStore state)
		{
			_content = content;
			_state = state;
		}

		private sealed class Call
		{
			public IQueryCollection Query;
			public JsonObject Report;
			public string UserId;
			public string Spid;
			public User User;
			public List<string> FeatureIds;

			public bool Has(string name) => Query.ContainsKey(name);
			public string Arg(string name) => Query.ContainsKey(name) ? Query[name].ToString() : null;
		}

		public JsonObject Answer(IQueryCollection query, Dictionary<string, string> form)
		{
			var call = new Call { Query = query, Report = new JsonObject() };
			if (form != null && form.TryGetValue("report", out var report) && !string.IsNullOrWhiteSpace(report))
			{
				try
				{
					call.Report = JsonNode.Parse(report) as JsonObject ?? new JsonObject();
				}
				catch (Exception e)
				{
					return Handlers.Fail("bad report: " + e.Message);
				}
			}
			call.UserId = call.Arg("UserId") ?? "0";
			call.Spid = call.Arg("SPID");
			call.User = _state.FindUser(call.UserId);
			call.FeatureIds = (call.Arg("featureIds") ?? call.Arg("appFeatureId") ?? _content.DefaultFeatureId)
				.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

			var resp = Handlers.Success();
			var served = new List<string>();
			void Part(bool when, string name, Action<JsonObject> fill)
			{
				if (!when) return;
				fill(resp);
				served.Add(name);
			}

			Part(call.Has("serverInfoTimestamp"), "serverInfo", r => r["serverInfo"] = new Handlers(_content, _state).ServerInfo(call.Spid, true));
			Part(call.Has("appContentVersionsByFeaturesTimestamp"), "appVersion", r => AppVersion(call, r));
			Part(call.Has("userDataTimestamp"), "userData", r => UserData(call, r));
			Part(call.Has("featuresTimestamp"), "features", r => Features(call, r));
			Part(call.Has("categoriesByFeaturesTimestamp"), "categories", r => Categories(call, r));
			Part(call.Has("packagesByFeaturesTimestamp"), "packages", r => Packages(call, r));
			Part(call.Has("ownedPackagesTimestamp"), "ownedPackages", r => OwnedPackages(call, r));
			Part(call.Has("learningProgressTimestamp"), "learningProgress", r => LearningProgress(call, r));
			Part(call.Has("walletBalanceTypes"), "walletBalance", r => WalletBalance(call, r));
			Part(call.Has("userTPOptionsTimestamp"), "tpVersion", r => r["versionTP"] = call.User?.TpVersion > 0 ? call.User.TpVersion : Content.Int(_content.Defaults, "tpVersion", 1));
			Part(call.Has("progressBlockerDurationTimestamp"), "progressBlockerDuration", r => BlockerDuration(call, r));
			Part(call.Report.ContainsKey("getProgressBlocker"), "getProgressBlocker", r => BlockerStatus(call, r));
			Part(call.Report.ContainsKey("getTopics"), "topics", r => Topics(call, r));
			Part(call.Report.ContainsKey("getWords"), "words", r => Words(call, r, "getWords", "Words", false));
			Part(call.Report.ContainsKey("getLocaleIndependentWords"), "localeIndependentWords", r => Words(call, r, "getLocaleIndependentWords", "localeIndependentWords", true));
			Part(call.Report.ContainsKey("getLocalizationStrings"), "localizationStrings", r => Localization(call, r, "getLocalizationStrings", "localizationStrings"));
			Part(call.Report.ContainsKey("getLocalizationStrings2"), "localizationStrings2", r => Localization(call, r, "getLocalizationStrings2", "localizationStrings2"));
			Part(call.Report.ContainsKey("getLessonOutroExistResult"), "lessonOutroExistResults", r => OutroExist(call, r));
			Part(call.Report.ContainsKey("getLessonResults"), "lessonResults", r => OwnResults(call, r));
			Part(call.Report.ContainsKey("getTopLessonResults"), "lessonTopResults", r => TopResults(call, r));
			Part(call.Has("repetitionVocabularyTimestamp"), "repetitionVocabulary", r => RepetitionVocabulary(call, r));
			Part(call.Has("checkSignInId"), "checkSignIn", r => CheckSignIn(call, r));
			// changes: after the reads above, so that one batch answers with the state it was sent against
			Part(call.Report.ContainsKey("LessonResults"), "LessonResults", r => LessonResults(call, r));
			Part(call.Report.ContainsKey("walletDeposit"), "walletDeposit", r => Wallet(call, r, "walletDeposit", +1));
			Part(call.Report.ContainsKey("walletWithdraw"), "walletWithdraw", r => Wallet(call, r, "walletWithdraw", -1));
			Part(call.Report.ContainsKey("addProgressBlocker"), "addProgressBlocker", r => AddBlockers(call, r));
			Part(call.Report.ContainsKey("setProgressBlockerDuration"), "setProgressBlockerDuration", r => SetBlockerDuration(call, r));
			Part(call.Report.ContainsKey("userProfileEdits"), "userProfileEdits", r => ProfileEdits(call, r));
			Part(call.Report.ContainsKey("classEdits"), "classEdits", r => ClassEdits(call, r));
			Part(call.Report.ContainsKey("classEdits"), "teacherClassEdits", r => TeacherClassEdits(call, r));
			Part(call.Report.ContainsKey("updatePackageTimestamp"), "updatePackageTimestamp", r => UpdatePackageTimestamp(call, r));

			var unknownArgs = call.Query.Keys.Where(k => !_knownArgs.Contains(k)).ToList();
			var unknownReport = call.Report.Select(kv => kv.Key).Where(k => !_knownReportKeys.Contains(k)).ToList();
			if (unknownArgs.Count > 0 || unknownReport.Count > 0)
				Console.WriteLine("  [sync] not served: " + string.Join(", ", unknownArgs.Concat(unknownReport)));
			Console.WriteLine("  [sync] served: " + string.Join(", ", served));
			return resp;
		}

		private static readonly HashSet<string> _knownArgs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SPID", "UserId", "av", "v", "featureIds", "appFeatureId", "appVersion", "platform", "useDeepNesting",
			"serverInfoTimestamp", "appContentVersionsByFeaturesTimestamp", "userDataTimestamp", "featuresTimestamp",
			"categoriesByFeaturesTimestamp", "packagesByFeaturesTimestamp", "ownedPackagesTimestamp", "learningProgressTimestamp",
			"walletBalanceTypes", "userTPOptionsTimestamp", "progressBlockerDurationTimestamp", "repetitionVocabularyTimestamp", "checkSignInId"
		};

		private static readonly HashSet<string> _knownReportKeys = new HashSet<string>
		{
			"userLocale", "getProgressBlocker", "getTopics", "getWords", "getLocaleIndependentWords",
			"getLocalizationStrings", "getLocalizationStrings2", "getLessonOutroExistResult", "getLessonResults", "getTopLessonResults",
			"LessonResults", "walletDeposit", "walletWithdraw", "addProgressBlocker", "setProgressBlockerDuration",
			"userProfileEdits", "classEdits"
		};

		private long ContentTs => _content.ContentTimestamp;

		private string Localized(JsonNode node, string field, string locale)
		{
			var v = node?[field];
			if (v is JsonObject byLocale)
				return Content.Str(byLocale, locale, null) ?? Content.Str(byLocale, "en_US", null) ?? byLocale.First().Value?.ToString();
			return v?.ToString() ?? "";
		}

		private IEnumerable<string> Locales => _content.Languages.Select(l => Content.Str(l, "locale"));

		// ---- start-up --------------------------------------------------------------------------------------------

		/// <summary>AppVersionRequest → AppVersionResponse: content version per feature and app version; an update offer when the content names a newer app.</summary>
		private void AppVersion(Call call, JsonObject r)
		{
			var appVersion = call.Arg("appVersion") ?? "0";
			var byFeature = new JsonObject();
			foreach (var f in call.FeatureIds)
				byFeature[f] = new JsonObject { [appVersion] = new JsonObject { ["version"] = _content.ContentVersion } };
			r["appContentVersionsByFeatures"] = byFeature;
			r["appContentVersionsByFeaturesTimestamp"] = ContentTs;
			r["appOptions"] = new JsonObject { ["hla"] = Content.Bool(_content.Defaults, "hideLicenseActivation") };

			var update = _content.Root["appUpdate"];
			int.TryParse(appVersion, out var current);
			if (update != null && _content.LatestAppVersion > current)
			{
				r["appUpdate"] = new JsonObject
				{
					["description"] = Content.Str(update, "description"),
					["forceUpdate"] = Content.Bool(update, "forceUpdate"),
					["url"] = Content.Str(update, "url"),
					["version"] = _content.LatestAppVersion
				};
			}
		}

		/// <summary>UserDataRequest → UserDataResponse.userData, from the user's record and the classes they are in.</summary>
		private void UserData(Call call, JsonObject r)
		{
			var u = call.User;
			if (u == null)
				return; // no such user: no userData (the field is optional)
			var classes = new JsonArray();
			foreach (var c in _state.Read(d => d.Classes.Values.Where(c => c.Members.Contains(u.Id) || c.TeacherId == u.Id).ToList()))
				classes.Add(new JsonObject { ["id"] = c.Id, ["name"] = c.Name, ["role"] = c.TeacherId == u.Id ? "teacher" : "student" });
			var firstClass = classes.Count > 0 ? Content.Str(classes[0], "name") : null;
			r["userData"] = new JsonObject
			{
				["classes"] = classes,
				["startLearningDateTime"] = u.CreatedAt,
				["schoolId"] = u.SchoolId,
				["schoolName"] = u.SchoolName,
				["role"] = u.Role,
				["userRoleClass"] = u.Role,
				["userName"] = u.UserName,
				["nickName"] = u.NickName,
				["firstName"] = u.FirstName,
				["lastName"] = u.LastName,
				["gender"] = u.Gender,
				["phone"] = u.Phone,
				["birthDate"] = u.BirthDate,
				["photoUrl"] = u.PhotoUrl,
				["nationality"] = u.Nationality,
				["email"] = u.Email,
				["className"] = firstClass,
				["verificationRequired"] = string.IsNullOrEmpty(u.Phone) && string.IsNullOrEmpty(u.Email) && !u.IsDemo ? 1 : 0,
				["phoneVerified"] = u.PhoneVerified,
				["emailVerified"] = u.EmailVerified,
				["emptyUnionId"] = 1
			};
		}

		/// <summary>Localization: locale → dictionary → {strings, timestamp}, for the dictionaries the client's copy is older than.</summary>
		private void Localization(Call call, JsonObject r, string requestKey, string answerKey)
		{
			var answer = new JsonObject();
			if (call.Report[requestKey] is JsonObject byLocale)
			{
				foreach (var loc in byLocale)
				{
					var dicts = new JsonObject();
					if (loc.Value is JsonObject wanted)
						foreach (var d in wanted)
						{
							long.TryParse(d.Value?.ToString(), out var have);
							if (have >= ContentTs) continue;
							dicts[d.Key] = new JsonObject { ["strings"] = Dictionary(loc.Key, d.Key), ["timestamp"] = ContentTs };
						}
					answer[loc.Key] = dicts;
				}
			}
			r[answerKey] = answer;
		}

		/// <summary>A string table: the content's own strings, plus the names of categories, packages, topics and lessons.</summary>
		private JsonObject Dictionary(string locale, string dictId)
		{
			var strings = new JsonObject();
			var own = _content.Strings[locale]?[dictId] as JsonObject ?? _content.Strings["en_US"]?[dictId] as JsonObject;
			if (own != null)
				foreach (var kv in own) strings[kv.Key] = kv.Value?.ToString();
			if (dictId == "navigation")
			{
				foreach (var c in _content.Categories) strings["categoryName" + c.Key] = Localized(c.Value, "name", locale);
				foreach (var p in _content.Packages) strings["packageName" + p.Key] = Localized(p.Value, "name", locale);
				foreach (var l in _content.Lessons)
				{
					var key = Content.Str(l.Value, "name");
					if (!strings.ContainsKey(key)) strings[key] = Localized(l.Value, "title", locale);
				}
			}
			if (dictId == "packages")
				foreach (var t in _content.Topics) strings["topicName" + t.Key] = Localized(t.Value, "name", locale);
			return strings;
		}

		// ---- content ---------------------------------------------------------------------------------------------

		private void Features(Call call, JsonObject r)
		{
			var all = new JsonObject();
			foreach (var loc in Locales)
			{
				var byId = new JsonObject();
				foreach (var f in call.FeatureIds)
				{
					var feature = _content.Features[_content.ResolveFeature(f)];
					byId[f] = new JsonObject
					{
						["type"] = Content.Str(feature, "type"),
						["name"] = Localized(feature, "name", loc),
						["cutoffs"] = feature["cutoffs"]?.DeepClone() ?? new JsonObject()
					};
				}
				all[loc] = byId;
			}
			r["features"] = all;
			r["featuresTimestamp"] = ContentTs;
		}

		/// <summary>CategoriesResponse: locale → {categoryIds: featureId → [ids], categories: id → data}.</summary>
		private void Categories(Call call, JsonObject r)
		{
			var all = new JsonObject();
			foreach (var loc in Locales)
			{
				var ids = new JsonObject();
				var cats = new JsonObject();
				foreach (var f in call.FeatureIds)
				{
					var list = new JsonArray();
					foreach (var c in _content.CategoriesOfFeature(f))
					{
						list.Add(c);
						AddCategory(cats, c, loc);
					}
					ids[f] = list;
				}
				all[loc] = new JsonObject { ["categoryIds"] = ids, ["categories"] = cats };
			}
			r["categoriesByFeatures"] = all;
			r["categoriesByFeaturesTimestamp"] = ContentTs;
		}

		private void AddCategory(JsonObject into, string id, string loc)
		{
			var c = _content.Categories[id];
			if (c == null || into.ContainsKey(id)) return;
			into[id] = new JsonObject
			{
				["name"] = Localized(c, "name", loc),
				["icon"] = Content.Str(c, "icon"),
				["packages"] = c["packages"]?.DeepClone() ?? new JsonArray(),
				["subCategories"] = c["subCategories"]?.DeepClone() ?? new JsonArray()
			};
			foreach (var sub in Content.Strings_(c["subCategories"]))
				AddCategory(into, sub, loc);
		}

		/// <summary>PackagesResponse: featureId → packageId → {name, icon, topicIds, topics}.</summary>
		private void Packages(Call call, JsonObject r)
		{
			var all = new JsonObject();
			var locale = call.Report["userLocale"]?.ToString() ?? "en_US";
			foreach (var f in call.FeatureIds)
			{
				var byId = new JsonObject();
				foreach (var p in _content.PackagesOfFeature(f))
				{
					var pkg = _content.Packages[p];
					if (pkg == null) continue;
					var topics = new JsonObject();
					foreach (var t in Content.Strings_(pkg["topics"]))
					{
						var topic = _content.Topics[t];
						if (topic == null) continue;
						topics[t] = new JsonObject
						{
							["name"] = Localized(topic, "name", locale),
							["image"] = Content.Str(topic, "image"),
							["icon"] = Content.Str(topic, "icon"),
							["isFree"] = Content.Bool(topic, "isFree"),
							["lessons"] = topic["lessons"]?.DeepClone() ?? new JsonArray()
						};
					}
					byId[p] = new JsonObject
					{
						["name"] = Localized(pkg, "name", locale),
						["icon"] = Content.Str(pkg, "icon"),
						["topicIds"] = pkg["topics"]?.DeepClone() ?? new JsonArray(),
						["topics"] = topics
					};
				}
				all[f] = byId;
			}
			r["packagesByFeatures"] = all;
			r["packagesByFeaturesTimestamp"] = ContentTs;
		}

		/// <summary>TopicsResponse: the asked topics (topicId → client timestamp) newer on the server, with their lessons and asset sets.</summary>
		private void Topics(Call call, JsonObject r)
		{
			var locale = call.Report["userLocale"]?.ToString() ?? "en_US";
			var answer = new JsonObject();
			if (call.Report["getTopics"] is JsonObject wanted)
				foreach (var kv in wanted)
				{
					var topic = _content.Topics[kv.Key];
					if (topic == null) continue;
					long.TryParse(kv.Value?.ToString(), out var have);
					if (have >= ContentTs) continue;
					var packageId = _content.PackageOfTopic(kv.Key);
					var categoryId = _content.Categories.FirstOrDefault(c => Content.Strings_(c.Value["packages"]).Contains(packageId)).Key;
					var lessons = new JsonObject();
					foreach (var l in Content.Strings_(topic["lessons"]))
					{
						var lesson = _content.Lessons[l];
						if (lesson == null) continue;
						lessons[l] = new JsonObject
						{
							["name"] = Content.Str(lesson, "name"),
							["icon"] = Content.Str(lesson, "icon"),
							["minApp"] = Content.Int(lesson, "minApp"),
							["minContentVer"] = Content.Str(lesson, "minContentVer", "0"),
							["minContentSubver"] = Content.Str(lesson, "minContentSubver", "0"),
							["difficulty"] = Content.Int(lesson, "difficulty", 1),
							["maxPoints"] = Content.Int(lesson, "maxPoints", 3),
							["enabled"] = lesson["enabled"] == null || Content.Bool(lesson, "enabled"),
							["cutoffScores"] = Content.Str(lesson, "cutoffScores"),
							["lessonSection"] = Content.Str(lesson, "lessonSection"),
							["scriptKey"] = Content.Str(lesson, "scriptKey"),
							["intMode"] = Content.Str(lesson, "intMode"),
							["assetSetId"] = Content.Str(lesson, "assetSetId"),
							["LessonId"] = l,
							["PackageId"] = packageId,
							["CategoryId"] = categoryId
						};
					}
					var sets = new JsonObject();
					if (topic["assetSets"] is JsonObject assetSets)
						foreach (var s in assetSets)
							sets[s.Key] = new JsonObject { ["wordIds"] = s.Value.DeepClone() };
					answer[kv.Key] = new JsonObject
					{
						["timestamp"] = ContentTs,
						["name"] = Localized(topic, "name", locale),
						["isFree"] = Content.Bool(topic, "isFree"),
						["lessons"] = lessons,
						["assetSets"] = sets
					};
				}
			r["topics"] = answer;
		}

		/// <summary>WordsResponse / WordsIndependentResponse: the asked words (wordId → client timestamp) newer on the server.</summary>
		private void Words(Call call, JsonObject r, string requestKey, string answerKey, bool independent)
		{
			var answer = new JsonObject();
			if (call.Report[requestKey] is JsonObject wanted)
				foreach (var kv in wanted)
				{
					var word = _content.Words[kv.Key];
					if (word == null) continue;
					long.TryParse(kv.Value?.ToString(), out var have);
					if (have >= ContentTs) continue;
					var w = new JsonObject
					{
						["WordId"] = kv.Key,
						["id"] = kv.Key,
						["timestamp"] = ContentTs,
						["WordType"] = Content.Str(word, "WordType", "Noun"),
						["ASRGrammar"] = Content.Str(word, "ASRGrammar", Content.Str(word, "English").ToLowerInvariant()),
						["SFXAudio"] = Content.Str(word, "SFXAudio", null),
						["Audio"] = Content.Str(word, "Audio"),
						["English"] = Content.Str(word, "English"),
						["Image"] = Content.Str(word, "Image"),
						["3DObject"] = Content.Str(word, "3DObject", null),
						["Subtitles"] = Content.Str(word, "Subtitles", null)
					};
					if (independent)
					{
						w["dbId"] = kv.Key;
						w["Chinese"] = Content.Str(word, "Chinese");
						w["NativeTranslation"] = Content.Str(word, "Chinese");
					}
					answer[kv.Key] = w;
				}
			r[answerKey] = answer;
		}

		// ---- the user's own data ---------------------------------------------------------------------------------

		private Dictionary<string, Ownership> OwnedOf(string userId)
		{
			return _state.Read(d => d.Owned.TryGetValue(userId, out var o) ? new Dictionary<string, Ownership>(o) : new Dictionary<string, Ownership>());
		}

		/// <summary>OwnedPackagesResponse: the packages the state says the user owns (licences and orders add them; none are given away).</summary>
		private void OwnedPackages(Call call, JsonObject r)
		{
			var answer = new JsonObject();
			foreach (var kv in OwnedOf(call.UserId))
				answer[kv.Key] = new JsonObject
				{
					["expires"] = kv.Value.Expires,
					["activationDate"] = kv.Value.ActivationDate,
					["orderByLesson"] = kv.Value.OrderByLesson,
					["orderByTopic"] = kv.Value.OrderByTopic,
					["topicLimit"] = kv.Value.TopicLimit
				};
			r["ownedPackages"] = answer;
			r["ownedPackagesTimestamp"] = StateStore.NowMs;
		}

		/// <summary>LearningProgressResponse: per package of the feature, the start date and the best result of each lesson played ("points,stars,times").</summary>
		private void LearningProgress(Call call, JsonObject r)
		{
			var answer = new JsonObject();
			if (call.User != null)
			{
				var owned = OwnedOf(call.UserId);
				var results = _state.Read(d => d.Results.Where(x => x.UserId == call.UserId).ToList());
				var starts = _state.Read(d => d.PackageStarts.TryGetValue(call.UserId, out var s) ? new Dictionary<string, long>(s) : new Dictionary<string, long>());
				foreach (var p in call.FeatureIds.SelectMany(f => _content.PackagesOfFeature(f)).Distinct())
				{
					var pkg = _content.Packages[p];
					owned.TryGetValue(p, out var own);
					var lessons = new JsonObject();
					var topics = new JsonObject();
					var total = 0;
					foreach (var t in Content.Strings_(pkg["topics"]))
					{
						var topicPoints = 0;
						var stars = new JsonArray();
						var starSum = 0;
						foreach (var l in Content.Strings_(_content.Topics[t]?["lessons"]))
						{
							var played = results.Where(x => x.LessonId == l).ToList();
							if (played.Count == 0) { stars.Add(0); continue; }
							var best = played.Max(x => x.Points);
							var bestStars = played.Max(x => x.Stars);
							lessons[l] = best + "," + bestStars + "," + played.Count;
							topicPoints += best;
							starSum += bestStars;
							stars.Add(bestStars);
						}
						total += topicPoints;
						topics[t] = new JsonObject { ["StarIndex"] = starSum, ["points"] = topicPoints.ToString(), ["StarProgress"] = stars };
					}
					answer[p] = new JsonObject
					{
						["startTimestamp"] = starts.TryGetValue(p, out var st) ? st : 0,
						["orderByTopic"] = own?.OrderByTopic ?? Content.Int(pkg, "orderByTopic"),
						["orderByLesson"] = own?.OrderByLesson ?? Content.Int(pkg, "orderByLesson"),
						["points"] = total,
						["topics"] = topics,
						["lessons"] = lessons
					};
				}
			}
			r["learningProgress"] = answer;
			r["learningProgressTimestamp"] = StateStore.NowMs;
		}

		/// <summary>WalletBalanceResponse: the amount of each asked wallet type.</summary>
		private void WalletBalance(Call call, JsonObject r)
		{
			var wallets = _state.Read(d => d.Wallets.TryGetValue(call.UserId, out var w) ? new Dictionary<string, int>(w) : new Dictionary<string, int>());
			var list = new JsonArray();
			foreach (var type in (call.Arg("walletBalanceTypes") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				if (!int.TryParse(type, out var typeId)) continue;
				list.Add(new JsonObject { ["amount"] = wallets.TryGetValue(type, out var a) ? a : 0, ["walletTypeId"] = typeId });
			}
			r["walletBalanceTypes"] = list;
		}

		/// <summary>ProgressBlockerDurationResponse: the parent's play-time setting (ms; -1 = none).</summary>
		private void BlockerDuration(Call call, JsonObject r)
		{
			var u = call.User;
			r["progressBlockerDuration"] = u != null && u.BlockerDuration >= 0 ? u.BlockerDuration : (long)(_content.Defaults["progressBlockerDuration"] ?? -1);
			r["progressBlockerDayLimit"] = u != null && u.BlockerDayLimit >= 0 ? u.BlockerDayLimit : (long)(_content.Defaults["progressBlockerDayLimit"] ?? -1);
		}

		/// <summary>ProgressBlockerStatusResponse: the user's blockers on the asked packages.</summary>
		private void BlockerStatus(Call call, JsonObject r)
		{
			var packages = new HashSet<int>();
			if (call.Report["getProgressBlocker"] is JsonArray ids)
				foreach (var id in ids)
					if (int.TryParse(id?.ToString(), out var pid)) packages.Add(pid);
			var blockers = _state.Read(d => d.Blockers.TryGetValue(call.UserId, out var b) ? b.ToList() : new List<Blocker>());
			var list = new JsonArray();
			foreach (var b in blockers.Where(b => packages.Count == 0 || packages.Contains(b.PackageId)))
				list.Add(new JsonObject
				{
					["packageId"] = b.PackageId,
					["topicId"] = b.TopicId,
					["startTimestamp"] = b.StartTimestamp,
					["endTimestamp"] = b.EndTimestamp
				});
			r["getProgressBlocker"] = list;
		}

		/// <summary>LessonOutroExistResultsResponse: for each asked lesson, whether the user has a result with an outro recorded.</summary>
		private void OutroExist(Call call, JsonObject r)
		{
			var answer = new JsonObject();
			var ids = Content.Strings_(call.Report["getLessonOutroExistResult"]?["ids"]);
			var results = _state.Read(d => d.Results.Where(x => x.UserId == call.UserId && x.HasOutro).Select(x => x.LessonId).ToHashSet());
			foreach (var id in ids)
				answer[id] = results.Contains(id);
			r["lessonOutroExistResults"] = answer;
		}
	}
}
