// Player: the host example that does Unity's part (DESIGN.md, "Player"): opens a scene, then runs the commands read from standard input.
using System;
using UnityEngine.StandIn;

public static class Program
{
	public static int Main(string[] args)
	{
		PlayerHost player = new PlayerHost();
		bool echo = Console.IsInputRedirected;
		try
		{
			player.Open(args.Length > 0 ? args[0] : PlayerHost.StartScene);
		}
		catch (Exception e)
		{
			Console.WriteLine(e);
		}
		string line;
		while (!player.Quit && !Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (echo)
				Console.WriteLine("> " + line);
			try
			{
				string output = player.Execute(line);
				if (output.Length > 0)
					Console.WriteLine(output);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
		return 0;
	}
}
