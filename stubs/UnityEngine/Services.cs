// Stand-in for the Unity engine: Time, Random, Screen, LayerMask, Application, Debug, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Each frame lasts 0.02 s of real time; scaled time advances by 0.02 * timeScale.
	public static class Time
	{
		internal const double FrameSeconds = 0.02;
		internal static double scaledTime, fixedTimeD, frameDelta = FrameSeconds;
		internal static bool inFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return (float)(inFixed ? fixedTimeD : scaledTime); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : (float)frameDelta; } }
	}

	// Seeded the same at every run, so a run repeats exactly.
	public static class Random
	{
		internal const int DefaultSeed = 12345;
		static System.Random rng = new System.Random(DefaultSeed);
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}

	public static class Screen
	{
		internal static int w = 1024, h = 768;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public static class iPhoneSettings { public static bool screenCanDarken = true; }

	public struct LayerMask
	{
		// The layers that the game's scenes name (Unity's built-in ones, then the game's own from 8).
		static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"ground_terrain", "bases", "bases_mid", "bases_Lower", "car_only", "Motorcycle", "MUUUUUD", "Wheelsies" };
		/// <summary>
		/// Converting a LayerMask to int always gives 0 in this stub, unlike Unity, which gives the
		/// mask's bit value.
		/// </summary>
		public static implicit operator int(LayerMask m) { return 0; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// platform always reports WindowsPlayer here, unlike Unity, which reports the platform the
		/// game actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// OpenURL only logs the address here, unlike Unity, which opens it in the system's
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		// As in Unity, quitting writes PlayerPrefs.
		public static void Quit() { EngineHost.quitRequested = true; PlayerPrefs.Save(); }
	}

	public static class Debug
	{
		static string Text(object m) { return m == null ? "Null" : m.ToString(); }
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("WARNING: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR: " + Text(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("EXCEPTION: " + exception); }
		/// <summary>
		/// Break does nothing in this stub, unlike Unity, where it pauses the Editor.
		/// </summary>
		public static void Break() { }
		public static void DebugBreak() { }
	}

	// Kept in memory; Save writes the file named by EngineHost.PlayerPrefsFile, read back by EngineHost.NewRun.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> store;
		static Dictionary<string, object> Store { get { if (store == null) Load(); return store; } }

		internal static void Load()
		{
			store = new Dictionary<string, object>();
			string file = EngineHost.PlayerPrefsFile;
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				if (p[0] == "int") store[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "float") store[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else store[key] = v;
			}
		}
		public static void Save()
		{
			string file = EngineHost.PlayerPrefsFile;
			if (string.IsNullOrEmpty(file)) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Store)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Store.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue) { object v; return Store.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Store[key] = value; }
		public static void SetFloat(string key, float value) { Store[key] = value; }
		public static void SetString(string key, string value) { Store[key] = value ?? ""; }
		public static void DeleteAll() { Store.Clear(); }
	}

	// Load gives what the host registered under the name (EngineHost.RegisterResource); unknown names give null.
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			return EngineHost.resources.TryGetValue(path, out o) && o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
