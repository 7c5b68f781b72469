// A3, A5, A6, A8, A11, A12, A13, A14: settings window and toggles, region change, cheats menu, analytics log, LIM launcher,
// music playlists (needs the server stand-in).
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.DataManagment;
using Dramevio;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
	static string Text(string path)
	{
		return Host.FindAnyByName(path).GetComponent<Text>().text;
	}

	static List<string> Log()
	{
		List<string> log = new List<string>();
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		return log;
	}

	[Fact]
	public void SettingsShowVersionAndEachToggleChangesItsSetting()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			List<string> log = Log();
			game.Do("click _settingsButton");
			Assert.Equal("v.83, s.1108", Text("RootPanel/Version"));

			game.Do("click Difficulty/Hard");
			Assert.Equal(AppSettings.ASRDifficulty.Hard, AppSettings.Instance.UserSettings.ASRDifficultyLevel);
			Assert.Contains(log, l => l.Contains("[User] Set ASR Difficulty"));

			game.Do("click MusicToggle");
			Assert.False(AppSettings.Instance.UserSettings.MusicEnabled);
			Assert.True(App.Instance.AudioManager.MusicChannel.Mute);

			game.Do("click Language/Chinese");
			game.Do("wait 2");
			Assert.Equal(LanguageCode.zh_CN, AppSettings.Instance.UserSettings.Language);
			Assert.Equal("其他国家", Text("RootPanel/Region"));

			game.Do("click RegionSelectButton");
			game.Do("wait 4");
			game.Do("click JapanButton");
			game.Do("click ConfirmButton");
			game.Do("wait 2");
			Assert.Equal("1108", AppSettings.Instance.SPID);
			Assert.Equal(AppSettings.Regions.Japan, AppSettings.Instance.Region);
		}
	}

	[Fact]
	public void CheatsMenuRunsItsButtonsAndKeepsPersistentToggles()
	{
		using (GameFixture game = new GameFixture())
		{
			AppConfig.Instance.Debug = true;
			try
			{
				AccountFlow.StartMainMenu(game, "1108");
				Assert.Equal("", game.Do("click CheatsButton"));
				Assert.Equal("", game.Do("click Time/Set time scale x 2"));
				Assert.Equal(2f, Time.timeScale);
				game.Do("click Is Birthday");
				Assert.True(GlobalCheats.ForceBirthday);
				Assert.Equal(1, PlayerPrefs.GetInt("Cheats.Is Birthday"));
			}
			finally
			{
				AppConfig.Instance.Debug = false;
				GlobalCheats.ForceBirthday = false;
			}
		}
	}

	[Fact]
	public void MusicFadesInItsPlaylistAndSwitchesOnTheNextScenesList()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			AudioSource music = App.Instance.AudioManager.MusicChannel.Source;
			MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.MainMenuMapFunPlaylist);
			game.Do("wait 0.5");
			Assert.StartsWith("main_menu", music.clip.name);
			Assert.InRange(music.volume, 0.01f, 0.99f);

			MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.LessonSelectorPlaylist);
			game.Do("wait 2");
			Assert.StartsWith("lesson_select", music.clip.name);

			// A fade's follow-up chained while the fade completes still starts.
			bool followedUp = false;
			AsyncCondition fade = null;
			fade = AsyncCondition.Await(0.1f, () => fade.After(null, () => followedUp = true));
			game.Do("wait 0.5");
			Assert.True(followedUp);
		}
	}

	[Fact]
	public void UpdateOfferShowsItsDescriptionAndNoGoesOn()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			bool updated = false, cancelled = false;
			AppVersionResponse.VersionInfo info = new AppVersionResponse.VersionInfo { description = "New lessons", url = "/updates/DramevioPreSchool.apk" };
			CoroutinesManager.Async(new ApplicationUpdateService().CheckNewAppVersion(info, () => updated = true, () => cancelled = true));
			game.Do("wait 2");
			Assert.Equal("New lessons", Text("WindowUpdate/MainText"));
			Assert.Null(Host.FindAnyByName("WindowUpdate/OkButton"));
			game.Do("click NoButton");
			Assert.True(cancelled);
			Assert.False(updated);
		}
	}

	// A12 on an Android device: "yes" downloads the update file from the server and hands it to the native installer.
	[Fact]
	public void UpdateYesDownloadsAndInstallsOnAndroid()
	{
		System.Environment.SetEnvironmentVariable("DRAMEVIO_PLATFORM", "Android");
		try
		{
			using (GameFixture game = new GameFixture())
			{
				AccountFlow.StartMainMenu(game, "1108");
				List<string> log = Log();
				bool updated = false;
				AppVersionResponse.VersionInfo info = new AppVersionResponse.VersionInfo { description = "New lessons", url = "/updates/DramevioPreSchool.apk" };
				CoroutinesManager.Async(new ApplicationUpdateService().CheckNewAppVersion(info, () => updated = true, () => { }));
				game.Do("wait 2");
				game.Do("click YesButton");
				game.Do("wait 3");
				Assert.True(updated);
				Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/talkingpets.apk"));
				Assert.Contains("ApplicationUpdaterNative: installing update " + Application.persistentDataPath + "/talkingpets.apk", log);
			}
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("DRAMEVIO_PLATFORM", null);
		}
	}

	[Fact]
	public void LimVersionCheckOpensLimWithTheSpidIntent()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			List<string> log = Log();
			int received = 0;
			LimAppVersionReceiver receiver = new LimAppVersionReceiver(0);
			receiver.OnReceive += (ok, error, type) => received++;
			CoroutinesManager.Async(AppDataProvider.Load(new List<IReceiver> { receiver }, DataLoadingType.Silent));
			game.Do("wait 2");
			Assert.Equal(1, received);
			Assert.Contains(log, l => l.Contains("com.dramevio.RUN_LIM_LESSON_1108"));
		}
	}
}
