// The start: `dotnet run --project player`. Settings are environment variables, so that the level tester's
// arguments stay Environment.GetCommandLineArgs()[1] and [2]:
//   GAME_SERVER_URL  the game server (default the stand-in on 127.0.0.1:8642)
//   GAME_DATA_DIR    the persistent data folder (default ./save)
//   GAME_SCENE       the first scene (default main; leveltester for the level tester, devtools for the developer scripts)
//   GAME_LOCATION    the device's position, "latitude,longitude" in degrees (default none)
// Commands on standard input, one a line: click PATH, type PATH TEXT, key NAME, focus BOOL, wait SECONDS, show [PATH], quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	static string Setting(string name, string fallback)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? fallback : v;
	}

	public static int Main()
	{
		string[] location = Setting("GAME_LOCATION", string.Empty).Split(',');
		if (location.Length == 2) Input.SetLocation(float.Parse(location[0], CultureInfo.InvariantCulture), float.Parse(location[1], CultureInfo.InvariantCulture));
		Host.RegisterScenes();
		Host.Start(Setting("GAME_DATA_DIR", "save"), Setting("GAME_SERVER_URL", Host.DefaultServer), Setting("GAME_SCENE", "main"));
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		while (!Engine.QuitRequested)
		{
			if (commands.TryTake(out string command))
			{
				if (!Host.Execute(command, Console.Out)) break;
				continue;
			}
			if (commands.IsCompleted) break;
			Engine.Frame();
			Thread.Sleep(15);
		}
		return 0;
	}
}
