using System;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, so tests run one at a time, each from a fresh run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts a new run as the player does (the scene built by the player's own
/// builder, PlayerPrefs in memory, the first frame run) and drives it with the player's commands.
/// </summary>
public abstract class GameTest
{
	// The game's advert feed asks a fixed address; tests point it at a free, so closed, port of this machine.
	static GameTest()
	{
		System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:" + FreeLoopbackPort());
	}

	protected static int FreeLoopbackPort()
	{
		using (System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0))
		{
			probe.Start();
			return ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		}
	}

	protected GameTest()
	{
		Start(null);
	}

	/// <summary>
	/// A new start of the game; with a prefs file, what an earlier start saved there is read back.
	/// </summary>
	protected static void Start(string prefsFile)
	{
		EngineHost.PlayerPrefsFile = prefsFile;
		SceneBuilder.Build();
		EngineHost.RunFrame();
	}

	/// <summary>
	/// Runs player commands, one a line; returns what the player prints after the last.
	/// </summary>
	protected static string Run(params string[] commands)
	{
		string output = null;
		foreach (string c in commands)
		{
			output = Commands.Run(c);
			Assert.False(output != null && output.StartsWith("command failed"), c + ": " + output);
		}
		return output;
	}

	protected static string Menu
	{
		get { MooMenu m = Commands.ShownMenu(); return m != null ? m.name : null; }
	}

	/// <summary>
	/// Title to a playing level 0, the control scheme chosen by touch.
	/// </summary>
	protected static void PlayLevel()
	{
		Run("tap play", "tap touch", "frames 55");
		Assert.True(LevelManager.playing);
	}
}
