// C: the main menu with the sign-in windows, as a user reaches them, and the SMS codes the server stand-in sends.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Dramevio.Core;
using Xunit;

public static class AccountFlow
{
	// Opens the program's start for a chosen region and waits for the main menu.
	public static void StartMainMenu(GameFixture game, string spid)
	{
		AppSettings.Instance.SPID = spid;
		AppSettings.Instance.Region = AppSettings.Regions.Other;
		AppSettings.Instance.Save();
		game.Player.Open(PlayerHost.StartScene);
		game.Do("wait 3");
	}

	// Signs in as the region's demo user through the username window.
	public static void SignInDemo(GameFixture game)
	{
		StartMainMenu(game, "1108");
		game.Do("click _loginButton");
		game.Do("click UsernameButton");
		game.Do("type UserNameInput demo1108");
		game.Do("type PasswordInput demo");
		game.Do("click SubmitButton");
		game.Do("wait 3");
	}


	// The state file of the server stand-in that http_proxy names (its SMS codes, as its console shows them).
	public static JsonNode ServerState()
	{
		string port = new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port.ToString();
		foreach (string dir in Directory.GetDirectories("/proc"))
		{
			string[] args;
			try
			{
				args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0');
			}
			catch (Exception)
			{
				continue;
			}
			int i = Array.IndexOf(args, "--state");
			if (i > 0 && i + 1 < args.Length && Array.IndexOf(args, port) >= 0 && string.Join(" ", args).Contains("GameServer"))
				return JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "cwd", args[i + 1])));
		}
		return null;
	}

	public static string SmsCode(string contact)
	{
		return ServerState()["SmsCodes"][contact]["Code"].ToString();
	}

	// In the phone window: the phone, then the SMS code the server stand-in sent to it.
	public static void EnterPhoneAndCode(GameFixture game, string phone)
	{
		game.Do("type PhoneInput " + phone);
		game.Do("click ContinueButton");
		game.Do("wait 2");
		game.Do("type CodeInput " + SmsCode("86" + phone));
		game.Do("click SubmitButton");
		game.Do("wait 2");
	}

	public static string NewPhone()
	{
		return "139" + (DateTime.UtcNow.Ticks % 100000000).ToString("D8");
	}

	public static void AssertShows(GameFixture game, string text)
	{
		Assert.Contains(text, game.Do("tree"));
	}
}
