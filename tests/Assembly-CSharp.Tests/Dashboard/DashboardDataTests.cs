// H1-H8: the dashboard's data as DashboardRoot asks for it (UserDashboardDataReceiver), computed by the server stand-in (needs it,
// via http_proxy), and the dashboard window redrawn from it on each filter change.
using System;
using System.Collections.Generic;
using Dramevio.Common.Dashboard;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;
using UnityEngine.StandIn;
using UnityEngine.UI;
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

	static string Text(string path)
	{
		return Host.FindAnyByName(path).GetComponent<Text>().text;
	}

	// The dashboard as its opener shows it (today's data, then the window), then the time and package filters.
	[Fact]
	public void DashboardRedrawsEachFilterFromTheServersAnswer()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			var receiver = new UserDashboardDataReceiver(null, null, "all", "all");
			CoroutinesManager.Async(AppDataProvider.Load(new List<IReceiver> { receiver }, DataLoadingType.Async));
			game.Do("wait 2");
			game.Do("show DashboardRoot");
			DashboardRoot dashboard = (DashboardRoot)App.Instance.WindowManager.LastWindowInStack;
			dashboard.Init(receiver.RequestResult);
			game.Do("wait 2");
			Assert.Equal("1", Text("Summary/RankByPoints"));

			game.Do("click AttendanceTab");
			string today = Text("Attendance/LearningDays");
			game.Do("click Week");
			game.Do("wait 2");
			Assert.NotEqual(today, Text("Attendance/LearningDays"));

			game.Do("click CustomRange");
			game.Do("click Left");
			game.Do("click D10");
			game.Do("click D12");
			game.Do("click ConfirmButton");
			game.Do("wait 2");
			Assert.Contains("/3", Text("Attendance/LearningDays"));

			game.Do("click ProgressTab");
			string allPackages = Text("Progress/Package");
			game.Do("click PackageButton");
			game.Do("click package_1");
			game.Do("click OkButton");
			game.Do("wait 2");
			Assert.NotEqual(allPackages, Text("Progress/Package"));
			Assert.Equal("101", dashboard.selectedPackageID);

			game.Do("click SpeakingTab");
			game.Do("click DifficultyButton");
			game.Do("click Hard");
			game.Do("click SubmitButton");
			Assert.Equal(AppSettings.ASRDifficulty.Hard, AppSettings.Instance.UserSettings.ASRDifficultyLevel);
		}
	}
}
