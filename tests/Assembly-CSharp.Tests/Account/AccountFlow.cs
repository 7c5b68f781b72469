// C: the main menu with the sign-in windows, as a user reaches them, and the SMS codes the server stand-in sends.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.StandIn;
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
		TypeWindows();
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

	// Shows a window of the main menu's scene (its prefab), as the menu's button does.
	public static T Show<T>() where T : AnimatedWindow
	{
		T window = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name), App.Instance.WindowManager.transform).GetComponent<T>();
		App.Instance.WindowManager.ShowWindow(window);
		return window;
	}

	// Fills the sign-in window fields that WindowManager still declares as AnimatedWindow with the window its prefab would hold.
	static void TypeWindows()
	{
		WindowManager windows = App.Instance.WindowManager;
		Use(windows, "WindowLogin", typeof(LoginTypeSelectorWindow));
		Use(windows, "WindowEnterLogin", typeof(EnterUsernameWindow));
		Use(windows, "WindowEnterPhone", typeof(EnterPhoneWindow));
		Use(windows, "WindowEnterEmail", typeof(EnterEmailWindow));
		Use(windows, "WindowEnterPassword", typeof(EnterPasswordWindow));
		Use(windows, "WindowCreatePassword", typeof(CreatePasswordWindow));
		Use(windows, "WindowCreateUsername", typeof(CreateUsernameWindow));
		Use(windows, "WindowForgotPassword", typeof(ForgotPassWindow));
		Use(windows, "WindowUserInfoDialog", typeof(UserInformationDialogue));
	}

	static void Use(WindowManager windows, string field, Type type)
	{
		FieldInfo f = typeof(WindowManager).GetField(field);
		if (type.IsInstanceOfType(f.GetValue(windows)))
			return;
		GameObject prefab = Resources.Load<GameObject>(type.Name);
		GameObject go = prefab != null ? UnityEngine.Object.Instantiate(prefab, windows.transform) : new GameObject(field);
		if (prefab == null)
		{
			go.SetActive(false);
			go.transform.SetParent(windows.transform);
			go.AddComponent(type);
			Host.FillBlankReferences(go);
		}
		go.name = field;
		f.SetValue(windows, go.GetComponent(type));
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

	public static string NewPhone()
	{
		return "139" + (DateTime.UtcNow.Ticks % 100000000).ToString("D8");
	}

	public static void AssertShows(GameFixture game, string text)
	{
		Assert.Contains(text, game.Do("tree"));
	}
}
