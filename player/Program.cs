// The start: builds the scene, runs the frame loop through the engine stand-in and takes typed commands
// from standard input, one a line. Usage: dotnet run --project player [-- --prefs FILE]
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int at = Array.IndexOf(args, "--prefs");
		if (at > -1 && at + 1 < args.Length)
			EngineHost.PlayerPrefsFile = args[at + 1];

		SceneBuilder.Build();
		EngineHost.RunFrame();
		Console.WriteLine(Commands.Describe());

		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string output = Commands.Run(line);
			if (output != null)
				Console.WriteLine(output);
		}
		Application.Quit();
		return 0;
	}
}
