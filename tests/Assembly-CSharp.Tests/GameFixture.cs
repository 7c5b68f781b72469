// Tests harness: a fresh engine, a temp data folder (DRAMEVIO_DATA) and a PlayerHost that drives the game as the Player does.
using System;
using System.IO;
using UnityEngine.StandIn;

// Engine state is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameFixture : IDisposable
{
	public readonly string DataFolder;

	public readonly PlayerHost Player;

	public GameFixture()
	{
		DataFolder = Path.Combine(Path.GetTempPath(), "dramevio-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataFolder);
		Environment.SetEnvironmentVariable("DRAMEVIO_DATA", DataFolder);
		Host.Reset();
		Player = new PlayerHost();
	}

	// Runs the game `factor` times as fast; a slow frame stays under the music's 1 s fades, as at normal speed.
	public static void SpeedUp(float factor)
	{
		UnityEngine.Time.maximumDeltaTime = 0.8f / factor;
		UnityEngine.Time.timeScale = factor;
	}

	// Runs a command as the Player does (see PlayerHost.Execute).
	public string Do(string commandLine)
	{
		return Player.Execute(commandLine);
	}

	public void Dispose()
	{
		Host.Reset();
		try
		{
			Directory.Delete(DataFolder, true);
		}
		catch (Exception)
		{
		}
	}
}
