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
			return defaultButtons.TryGetValue(buttonName, out k) && System.Array.Exists(k, GetKey);
		}
		public static bool GetMouseButton(int button) { return false; }
		public static float GetAxisRaw(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v) && v != 0f) return v;
			if (axisName != "Horizontal") return 0f;
			return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
		}
		public static Vector3 acceleration { get { return accel; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}
}
