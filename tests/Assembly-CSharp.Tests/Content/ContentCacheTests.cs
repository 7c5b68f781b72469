// B6/B7/B15: cached content and vocabulary: an update returns the whole cache, words keep their subtitles, vocabulary stays per user.
using System.Collections.Generic;
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Xunit;

public class ContentCacheTests
{
	[Fact]
	public void WordUpdateReturnsEveryCachedWordWithItsSubtitles()
	{
		using (new GameFixture())
		{
			ResponseCaching.SaveToCache(Json.DeserializeFromString<WordsResponse>("{\"Words\":{\"1\":{\"English\":\"cat\",\"timestamp\":5}}}"));
			var update = Json.DeserializeFromString<WordsResponse>("{\"Words\":{\"2\":{\"English\":\"dog\",\"Subtitles\":\"wag\",\"3DObject\":\"dog.fbx\",\"timestamp\":6}}}");

			var words = ResponseCaching.UpdateAndRetrieveFromCache(update, "0").Words;

			Assert.Equal(new[] { "1", "2" }, new SortedSet<string>(words.Keys));
			Assert.Equal("wag", words["2"].Subtitles);
			Assert.Equal(6, LocalDbManager.GetResponseTimestamp<DbTableModelWords>("2"));
		}
	}

	[Fact]
	public void CategoriesInTwoLocalesAndTheirPackagesComeBackFromTheCache()
	{
		using (new GameFixture())
		{
			const string categories = "{\"categoriesByFeatures\":{\"en_US\":{\"categoryIds\":{\"1\":[\"11\"]},\"categories\":{\"11\":{\"name\":\"Around\",\"packages\":[\"101\"],\"subCategories\":[]}}},"
				+ "\"zh_CN\":{\"categoryIds\":{\"1\":[\"11\"]},\"categories\":{\"11\":{\"name\":\"周围\",\"packages\":[\"101\"],\"subCategories\":[]}}}}}";
			ResponseCaching.UpdateAndRetrieveFromCache(Json.DeserializeFromString<CategoriesResponse>(categories), "0");

			var packages = ResponseCaching.UpdateAndRetrieveFromCache(Json.DeserializeFromString<PackagesResponse>(
				"{\"packagesByFeatures\":{\"1\":{\"101\":{\"name\":\"Animals\",\"topicIds\":[\"2001\"]}}}}"), "0");

			Assert.Equal(new[] { "2001" }, packages.packagesByFeatures["1"]["101"].topicIds);
			Assert.Equal(new[] { "101" }, ResponseCaching.LoadCategoriesFromCache().categoriesByFeatures["zh_CN"].categories["11"].packages);
		}
	}

	[Fact]
	public void RepetitionVocabularyIsKeptPerUserBesideTheirOtherData()
	{
		using (new GameFixture())
		{
			var owned = new OwnedPackagesResponse { ownedPackagesTimestamp = 3 };
			ResponseCaching.UpdateAndRetrieveFromCache(owned, "A");
			var vocabulary = Json.DeserializeFromString<RepetitionVocabularyByFeatureResponse>(
				"{\"repetitionVocabularyTimestamp\":9,\"repetitionVocabulary\":{\"features\":{\"1\":{\"words\":{\"40001\":{\"lastASRScore\":70}}}}}}");

			var cached = ResponseCaching.UpdateAndRetrieveFromCache(vocabulary, "A");

			Assert.Equal(70, cached.repetitionVocabulary.features[1].words["40001"].lastASRScore);
			Assert.Equal(9, cached.repetitionVocabularyTimestamp);
			Assert.Equal(3, ResponseCaching.LoadOwnedPackagesFromCache("A").ownedPackagesTimestamp);
			Assert.Null(ResponseCaching.LoadRepetitionVocabularyByFeatureFromCache("B").repetitionVocabulary);
		}
	}
}
