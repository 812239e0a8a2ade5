// Stand-in for the Unity engine: Input, fed by the host through EngineHost; edges are computed once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal class Edges<K>
		{
			internal HashSet<K> held = new HashSet<K>(), last = new HashSet<K>(), down = new HashSet<K>(), up = new HashSet<K>();
			internal void Set(K k, bool on) { if (on) held.Add(k); else held.Remove(k); }
			internal void Step()
			{
				down.Clear(); up.Clear();
				foreach (K k in held) if (!last.Contains(k)) down.Add(k);
				foreach (K k in last) if (!held.Contains(k)) up.Add(k);
				last = new HashSet<K>(held);
			}
		}
		internal static Edges<KeyCode> keys = new Edges<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 accel = Vector3.zero;

		internal static void Step() { keys.Step(); }

		public static bool GetKey(KeyCode key) { return keys.held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.up.Contains(key); }
		// Unity's default input settings for the buttons and the axis that the game reads by name.
		static readonly Dictionary<string, KeyCode[]> defaultButtons = new Dictionary<string, KeyCode[]> {
			{ "Jump", new[] { KeyCode.Space } }, { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } }, { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } } };
		public static bool GetButton(string buttonName)
		{
			KeyCode[] k;
			// Names other than these three give false here; Unity throws an ArgumentException for
			// a button that is not set up in its input settings.
			return defaultButtons.TryGetValue(buttonName, out k) && System.Array.Exists(k, GetKey);
		}
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static float GetAxisRaw(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v) && v != 0f) return v;
			// An unknown axis name gives 0 here rather than Unity's exception, and Vertical has no
			// arrow or W/S key fallback as Unity's default has.
			if (axisName != "Horizontal") return 0f;
			return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
		}
		public static Vector3 acceleration { get { return accel; } }
	}

	public enum KeyCode
	{
		Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, C = 99, D, E, F, K = 107, L, N = 110, Q = 113, R, S, V = 118, W, Y = 121,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F6 = 287, F8 = 289, F9,
		RightShift = 303, LeftShift = 304, LeftControl = 306, LeftAlt = 308,
		Mouse0 = 323, Mouse1,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5
	}
}
