// G7 unlockable rewards: the rewards data in Resources, unlocked per user and kept in PlayerPrefs.
using System.Linq;
using Dramevio.Core;
using Dramevio.PreSchool;
using Xunit;

public class UnlockableRewardsTests
{
	static UnlockableRewards Fresh(string userId)
	{
		AppSettings.Instance.AuthSettings.UserID = userId;
		UnlockableRewards.Instance.Clear();
		return UnlockableRewards.Instance;
	}

	[Fact]
	public void FinishedLessonUnlocksItsRewardForThatUserOnly()
	{
		using (new GameFixture())
		{
			UnlockableRewards rewards = Fresh("u1");
			Assert.Empty(rewards.GetUnlockedReward<VideoReward>());
			rewards.UnlockRewardForLesson("30002");

			VideoReward cartoon = Fresh("u1").GetUnlockedReward<CartoonAlphabetReward>().Single();
			Assert.Equal("abc_a", cartoon.Content);
			Assert.True(cartoon.IsNew);
			Assert.True(UnlockableRewards.Instance.ShowGeneralNewTCartoonsAlphMark);
			Assert.False(Fresh("u2").HasUnlockedRewards);
		}
	}

	[Fact]
	public void RewardsAreFoundByIdAndByTopicNumber()
	{
		using (new GameFixture())
		{
			UnlockableRewards rewards = Fresh("u1");
			Assert.Equal("fox_farm", rewards.GetCartoon("fox_farm").Content);
			Assert.Equal("jingle_fruit", rewards.GetCartoon("jingle_fruit").Content);
			Assert.Empty(rewards.GetRewardsForTopic(9));

			rewards.UnlockRewardsForTopic(2);

			Assert.Equal(new[] { "fox_farm", "minigames/feeding/apple.prefab" }, Fresh("u1").GetUnlockedReward<UnlockableReward>().Select(r => r.Content));
			Assert.True(UnlockableRewards.Instance.GetFood("minigames/feeding/apple.prefab").IsNew);
		}
	}
}
