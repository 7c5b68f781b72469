// C15, C16: feedback is sent (an empty one is refused), the parent's play-time limit is saved and blocks once today's play reaches it.
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.UI;
using Xunit;

public class FeedbackAndLimitsTests
{
	[Fact]
	public void FeedbackIsRefusedEmptyAndSent()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			game.Do("show FeedbackWidget");
			game.Do("click SubmitButton");
			AccountFlow.AssertShows(game, LocalizationManager.GetString("talkingPetsUI", "feedback_wnd_fail_empty_message"));
			game.Do("click OneButton");
			game.Do("type FeedbackInput Great game");
			game.Do("click SubmitButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, LocalizationManager.GetString("talkingPetsUI", "feedback_wnd_success_message"));
		}
	}

	[Fact]
	public void SessionAndProgressLimitsAreSavedOnTheServer()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			game.Do("show LearningControlWindow");
			game.Do("type SessionHour 0");
			game.Do("type SessionMinute 30");
			game.Do("type ProgressHour 1");
			game.Do("type ProgressMinute 15");
			game.Do("click SessionSetButton");
			game.Do("wait 2");

			Assert.Equal(1800000, SessionBlocker.Instance.SessionBlockTime);
			var user = AccountFlow.ServerState()["Users"][AppSettings.Instance.AuthSettings.UserID];
			Assert.Equal(1800000, (long)user["BlockerDayLimit"]);
			Assert.Equal(4500000, (long)user["BlockerDuration"]);
		}
	}

	[Fact]
	public void PlayTimeBlocksAtTheLimitPerUser()
	{
		using (new GameFixture())
		{
			AppSettings.Instance.AuthSettings.UserID = "7";
			SessionBlocker.Instance.Clear();
			SessionBlocker.Instance.SessionBlockTime = 60000;
			SessionBlocker.Instance.AddCurrentSessionTime(59000);
			Assert.False(SessionBlocker.Instance.CurrentSessionBlocked);
			SessionBlocker.Instance.AddCurrentSessionTime(1000);
			Assert.True(SessionBlocker.Instance.CurrentSessionBlocked);

			SessionBlocker.Instance.Clear();
			AppSettings.Instance.AuthSettings.UserID = "8";
			Assert.False(SessionBlocker.Instance.CurrentSessionBlocked);

			SessionBlocker.Instance.Clear();
			AppSettings.Instance.AuthSettings.UserID = "7";
			Assert.True(SessionBlocker.Instance.CurrentSessionBlocked);
			SessionBlocker.Instance.SessionBlockTime = 0;
			Assert.False(SessionBlocker.Instance.CurrentSessionBlocked);
		}
	}
}
