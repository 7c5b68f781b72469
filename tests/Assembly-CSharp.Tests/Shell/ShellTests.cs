// A7, A11, A15: the developer console typed into, analytics of request results, volume sliders (needs the server stand-in).
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ShellTests
{
	[Fact]
	public void ConsoleRunsTypedCommandsAndRecallsThemFromItsHistory()
	{
		using (GameFixture game = new GameFixture())
		{
			AppConfig.Instance.Debug = true;
			try
			{
				AccountFlow.StartMainMenu(game, "1108");
				game.Do("click CheatsButton");
				game.Do("click Toggle Console");
				game.Do("gui ~");
				FPS fps = App.Instance.GetComponent<FPS>();
				game.Do("keys fps");
				game.Do("key Return");
				Assert.False(fps.enabled);
				game.Do("keys ver");
				game.Do("key Return");
				Assert.Contains("[Console] app version: 83", game.Do("gui"));

				game.Do("key UpArrow");
				game.Do("key UpArrow");
				game.Do("key Return");
				Assert.True(fps.enabled);
			}
			finally
			{
				AppConfig.Instance.Debug = false;
			}
		}
	}

	[Fact]
	public void RequestResultsReachTheAnalyticsServices()
	{
		using (GameFixture game = new GameFixture())
		{
			List<string> log = new List<string>();
			Application.logMessageReceived += (text, stack, type) => log.Add(text);
			AccountFlow.StartMainMenu(game, "1108");
			Assert.Contains(log, l => l.StartsWith("Flurry: event ") && l.Contains("SPID Info"));
		}
	}

	[Fact]
	public void VolumeSliderSetsItsChannelsAndKeepsTheValueOnRelease()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1108");
			game.Do("click _settingsButton");
			game.Do("click SoundVolume");
			float volume = Host.FindAnyByName("SoundVolume").GetComponent<Slider>().value;
			Assert.NotEqual(1f, volume);
			Assert.Equal(volume, App.Instance.AudioManager.VoiceChannel.Volume);
			Assert.Equal(volume, AppSettings.Instance.UserSettings.SfxVolume);
			Assert.Equal(1f, App.Instance.AudioManager.MusicChannel.Volume);
		}
	}
}
