// Stand-in for the game's backend: the content set (categories, packages, topics, lessons, words, strings) read from content.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Content
	{
		public Content(string path)
		{
			Path = path;
			Root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		}

		public string Path { get; }
		public JsonObject Root { get; }

		public int ContentVersion => (int)Root["contentVersion"];
		public long ContentTimestamp => (long)Root["contentTimestamp"];
		public int LatestAppVersion => Root["appUpdate"]?["version"] != null ? (int)Root["appUpdate"]["version"] : 0;

		public JsonObject Hosts => Obj("hosts");
		public JsonObject Spids => Obj("spids");
		public JsonArray Languages => Root["languages"].AsArray();
		public JsonObject Features => Obj("features");
		public JsonObject Categories => Obj("categories");
		public JsonObject Packages => Obj("packages");
		public JsonObject Topics => Obj("topics");
		public JsonObject Lessons => Obj("lessons");
		public JsonObject Words => Obj("words");
		public JsonObject Strings => Obj("strings");
		public JsonObject Minigames => Obj("minigameResources");
		public JsonObject IntModeResources => Obj("intModeResources");
		public JsonObject Defaults => Obj("defaults");

		public string DefaultFeatureId => Features.First().Key;

		private JsonObject Obj(string name)
		{
			return Root[name] as JsonObject ?? new JsonObject();
		}

		/// <summary>A feature id from a request, or the content's first feature when the set does not name it.</summary>
		public string ResolveFeature(string featureId)
		{
			return featureId != null && Features.ContainsKey(featureId) ? featureId : DefaultFeatureId;
		}

		public IEnumerable<string> CategoriesOfFeature(string featureId)
		{
			var feature = Features[ResolveFeature(featureId)];
			return feature["categories"].AsArray().Select(c => (string)c);
		}

		public IEnumerable<string> PackagesOfFeature(string featureId)
		{
			var result = new List<string>();
			foreach (var catId in CategoriesOfFeature(featureId))
				CollectPackages(catId, result);
			return result.Distinct();
		}

		private void CollectPackages(string catId, List<string> into)
		{
			var cat = Categories[catId];
			if (cat == null) return;
			foreach (var p in cat["packages"]?.AsArray() ?? new JsonArray())
				into.Add((string)p);
			foreach (var sub in cat["subCategories"]?.AsArray() ?? new JsonArray())
				CollectPackages((string)sub, into);
		}

		public string PackageOfTopic(string topicId)
		{
			foreach (var p in Packages)
				if (p.Value["topics"].AsArray().Any(t => (string)t == topicId))
					return p.Key;
			return null;
		}

		public string TopicOfLesson(string lessonId)
		{
			foreach (var t in Topics)
				if (t.Value["lessons"].AsArray().Any(l => (string)l == lessonId))
					return t.Key;
			return null;
		}

		public static List<string> Strings_(JsonNode array)
		{
			return array == null ? new List<string>() : array.AsArray().Select(n => (string)n).ToList();
		}

		public static string Str(JsonNode node, string name, string fallback = "")
		{
			var v = node?[name];
			return v == null ? fallback : v.ToString();
		}

		public static bool Bool(JsonNode node, string name)
		{
			var v = node?[name];
			return v != null && (bool)v;
		}

		public static int Int(JsonNode node, string name, int fallback = 0)
		{
			var v = node?[name];
			return v == null ? fallback : (int)v;
		}

		/// <summary>Resource keys (media file paths) a lesson needs: its intMode's own files plus the pictures and sounds of its asset set's words.</summary>
		public List<string> ResourcesForAssetSet(string topicId, string assetSetId, string intMode)
		{
			var result = new List<string>(Strings_(IntModeResources[intMode]));
			var words = Topics[topicId]?["assetSets"]?[assetSetId];
			foreach (var w in Strings_(words))
			{
				var word = Words[w];
				if (word == null) continue;
				foreach (var field in new[] { "Image", "Audio", "SFXAudio" })
				{
					var file = Str(word, field, null);
					if (!string.IsNullOrEmpty(file)) result.Add(file.TrimStart('/'));
				}
			}
			return result.Distinct().ToList();
		}

		/// <summary>Every media file the content names (lesson resources, word pictures and sounds, mini-game objects).</summary>
		public HashSet<string> AllMediaFiles()
		{
			var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var t in Topics)
				foreach (var l in Strings_(t.Value["lessons"]))
				{
					var lesson = Lessons[l];
					if (lesson == null) continue;
					foreach (var r in ResourcesForAssetSet(t.Key, Str(lesson, "assetSetId"), Str(lesson, "intMode")))
						set.Add(r);
				}
			foreach (var m in Minigames)
				foreach (var r in Strings_(m.Value))
					set.Add(r);
			foreach (var p in Packages)
				AddIfAny(set, Str(p.Value, "icon", null));
			foreach (var c in Categories)
				AddIfAny(set, Str(c.Value, "icon", null));
			foreach (var w in Words)
				foreach (var field in new[] { "Image", "Audio", "SFXAudio" })
					AddIfAny(set, Str(w.Value, field, null));
			foreach (var f in Strings_(Root["otherMedia"]))
				AddIfAny(set, f);
			foreach (var t in Topics)
			{
				AddIfAny(set, Str(t.Value, "image", null));
				AddIfAny(set, Str(t.Value, "icon", null));
			}
			return set;
		}

		/// <summary>The content's media file that a request path ends with, or null.</summary>
		public string MediaFileOf(string path)
		{
			var files = _media ??= AllMediaFiles();
			var p = path.TrimStart('/');
			return files.FirstOrDefault(f => p.Equals(f, StringComparison.OrdinalIgnoreCase) || p.EndsWith("/" + f, StringComparison.OrdinalIgnoreCase));
		}

		private HashSet<string> _media;

		private static void AddIfAny(HashSet<string> set, string value)
		{
			if (!string.IsNullOrEmpty(value)) set.Add(value.TrimStart('/'));
		}
	}
}
