// Stands in for the Unity engine: Input, the keys and mouse that the host presses (Hosting.Engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		// Presses and releases the host asked for, applied at the start of the next frame.
		static readonly List<(KeyCode key, bool press, bool tap)> s_Pending = new List<(KeyCode, bool, bool)>();
		static readonly List<KeyCode> s_ReleaseNext = new List<KeyCode>();
		// The mouse's move that the host asked for, read as the mouse axes in the next frame only.
		static Vector2 s_MouseMove, s_PendingMouseMove;

		// No mouse moves here: it stays at the screen's corner.
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;

		public static bool GetKey(KeyCode key) => s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		public static bool GetKey(string name) => GetKey(KeyOf(name));
		public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));
		public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static bool anyKeyDown => s_Down.Count > 0;

		// Keyboard axes read from the keys (no smoothing); the mouse axes give the host's move in this frame.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
				case "Mouse X": return s_MouseMove.x;
				case "Mouse Y": return s_MouseMove.y;
				case "Mouse ScrollWheel": return 0f;
				default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}

		static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) =>
			(GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);

		// Unity's key names: "a", "1", "[1]", "up", "left shift", "enter", "escape"...
		static KeyCode KeyOf(string name)
		{
			string n = name.ToLowerInvariant();
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			switch (n)
			{
				case "up": case "down": case "left": case "right": n += "arrow"; break;
				case "enter": return KeyCode.KeypadEnter;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
			}
			n = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (k.ToString().ToLowerInvariant() == n) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void Press(KeyCode key, bool tap) => s_Pending.Add((key, true, tap));
		internal static void Release(KeyCode key) => s_Pending.Add((key, false, false));
		internal static void MoveMouse(float dx, float dy) => s_PendingMouseMove += new Vector2(dx, dy);

		// At the start of a frame: the pending presses become "down", the releases "up".
		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode k in s_ReleaseNext) if (s_Held.Remove(k)) s_Up.Add(k);
			s_ReleaseNext.Clear();
			foreach (var (key, press, tap) in s_Pending)
			{
				if (press)
				{
					if (s_Held.Add(key)) s_Down.Add(key);
					if (tap) s_ReleaseNext.Add(key);
				}
				else if (s_Held.Remove(key)) s_Up.Add(key);
			}
			s_Pending.Clear();
			s_MouseMove = s_PendingMouseMove;
			s_PendingMouseMove = Vector2.zero;
		}
	}
}
