// B5 rules the map rests on: ownership and expiry (-1 forever, past = expired), free topics, topics unlocked in order, day-split packages.
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Dramevio.PreSchool.Model;
using Xunit;

public class MapModelRulesTests
{
	private static MapModel Model()
	{
		var model = new MapModel();
		model.ParseCategoriesPackages(
			Json.DeserializeFromString<CategoriesResponse>("{\"categoriesByFeatures\":{\"en_US\":{\"categories\":{\"11\":{\"packages\":[\"101\",\"102\"]}}}}}"),
			Json.DeserializeFromString<PackagesResponse>("{\"packagesByFeatures\":{\"1\":{"
				+ "\"101\":{\"topicIds\":[\"1\",\"2\"],\"topics\":{\"1\":{\"isFree\":true,\"lessons\":[\"a\"]},\"2\":{\"lessons\":[\"b\"]}}},"
				+ "\"102\":{\"topicIds\":[\"3\"],\"topics\":{\"3\":{\"lessons\":[\"c\"]}}}}}}"));
		return model;
	}

	[Fact]
	public void OwnershipFollowsExpiryAndTopicsUnlockInOrder()
	{
		using (new GameFixture())
		{
			MapModel model = Model();
			model.ParseOwnedPackages(Json.DeserializeFromString<OwnedPackagesResponse>(
				"{\"serverTime\":1000,\"ownedPackages\":{\"101\":{\"expires\":-1,\"orderByTopic\":1},\"102\":{\"expires\":999,\"orderByTopic\":1}}}"));

			Assert.True(model.GetTopic("2").IsOwned);
			Assert.False(model.GetTopic("3").IsOwned);
			Assert.False(model.GetTopic("2").IsUnlocked);

			model.ParseLearningProgress(Json.DeserializeFromString<LearningProgressResponse>(
				"{\"serverTime\":1000,\"learningProgress\":{\"101\":{\"lessons\":{\"a\":\"10,1,1\"}},\"102\":null}}"));

			Assert.True(model.GetTopic("1").IsCompleted);
			Assert.True(model.GetTopic("2").IsUnlocked);
			Assert.Equal(1, model.CompletedTopicsCount());
		}
	}

	// A package split by days opens one topic per five days from its start; one whose start the progress does not hold yet opens its first.
	[Fact]
	public void DaySplitPackageWithoutAStartOpensItsFirstTopic()
	{
		using (new GameFixture())
		{
			MapModel model = Model();
			model.ParseOwnedPackages(Json.DeserializeFromString<OwnedPackagesResponse>(
				"{\"serverTime\":1000,\"ownedPackages\":{\"102\":{\"expires\":-1,\"orderByTopic\":1}}}"));

			Assert.Equal(1, model.GetNumOfTopicThatCanBeUnlocked("102"));
		}
	}
}
