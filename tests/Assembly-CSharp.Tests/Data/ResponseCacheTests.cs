// B7 response cache and local DB: responses go to SQLite rows under DRAMEVIO_DATA and come back per user.
using System.Collections.Generic;
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Remote;
using Xunit;

public class ResponseCacheTests
{
	[Fact]
	public void UserResponsesRoundTripPerUserWithoutOverwritingEachOther()
	{
		using (new GameFixture())
		{
			var owned = new OwnedPackagesResponse { ownedPackagesTimestamp = 7 };
			owned.ownedPackages["12"] = new OwnedPackagesResponse.PackageOwnershipData { expires = 99 };
			ResponseCaching.UpdateAndRetrieveFromCache(owned, "A");
			var progress = new LearningProgressResponse { learningProgressTimestamp = 8, learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>() };
			progress.learningProgress["12"] = new LearningProgressResponse.PackageProgress { points = 5 };
			ResponseCaching.UpdateAndRetrieveFromCache(progress, "A");

			var ownedA = ResponseCaching.LoadFromCache<OwnedPackagesResponse>(null, "A");
			Assert.Equal(99, ownedA.ownedPackages["12"].expires);
			Assert.Equal(7, ownedA.ownedPackagesTimestamp);
			Assert.Equal(5, ResponseCaching.LoadFromCache<LearningProgressResponse>(null, "A").learningProgress["12"].points);
			Assert.Null(ResponseCaching.LoadFromCache<OwnedPackagesResponse>(null, "B").ownedPackages);
		}
	}

	[Fact]
	public void LocalizationKeepsTheNewerDictionaryAndAsksFromZero()
	{
		using (new GameFixture())
		{
			LocalizationCaching.SaveToCache(Strings("hello", "Hello", 20));
			LocalizationCaching.SaveToCache(Strings("hello", "Old", 10));

			Assert.Equal("Hello", LocalizationCaching.LoadFromCache(new[] { "ui" }, "en_US")["ui"]["hello"]);
			var timestamps = LocalizationCaching.GetTimestamps(new[] { "ui", "other" }, "en_US")["en_US"];
			Assert.Equal(20, timestamps["ui"]);
			Assert.Equal(0, timestamps["other"]);
		}
	}

	private static LocalizedStringsResponse Strings(string key, string value, long timestamp)
	{
		var data = new LocalizedStringsResponse.StringsData { strings = new Dictionary<string, string> { { key, value } }, timestamp = timestamp };
		return new LocalizedStringsResponse
		{
			localeDictionaryStringsData = new Dictionary<string, Dictionary<string, LocalizedStringsResponse.StringsData>>
			{
				{ "en_US", new Dictionary<string, LocalizedStringsResponse.StringsData> { { "ui", data } } }
			}
		};
	}
}
