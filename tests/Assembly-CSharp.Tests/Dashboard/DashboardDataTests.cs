// H1/H8: the dashboard's data as DashboardRoot asks for it (UserDashboardDataReceiver), computed by the server stand-in (needs it, via http_proxy).
using System;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;
using Xunit;

public class DashboardDataTests
{
	[Fact]
	public void DashboardDataCoversTheAskedRangeAndRanksTheUser()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			AppSettings.Instance.AuthSettings.UserID = App.Instance.SpidInfo.demoUser.userId;
			var receiver = new UserDashboardDataReceiver(DateTime.Today.AddDays(-6), DateTime.Today, "all", "all");
			bool? loaded = null;
			receiver.OnReceive += (ok, error, type) => loaded = ok;
			receiver.Receive();
			game.Do("wait 3");

			Assert.True(loaded);
			var data = receiver.RequestResult.featureDashboardData[AppSettings.Instance.Features[0].FeatureId.ToString()];
			Assert.Equal(7, data.summary.attendance.periodOfLearning);
			Assert.Equal(AppSettings.Instance.AuthSettings.UserID, data.ranking.byTotalPoints.values["1"].userId);
			Assert.Contains(AppSettings.Instance.AuthSettings.UserID, receiver.RequestResult.users.Keys);
		}
	}
}
