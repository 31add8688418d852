// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Keyboard state fed by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

		// Host side: a key goes down or up; the Down/Up flags last until the end of the next frame.
		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown && held.Add(key))
				down.Add(key);
			else if (!isDown && held.Remove(key))
				up.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		// Unity's key names: "a", "1", "[1]", "space", "left", "return"...
		static KeyCode KeyFromName(string name)
		{
			if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z')
				return KeyCode.A + (name[0] - 'a');
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9')
				return KeyCode.Alpha0 + (name[0] - '0');
			if (name.Length == 3 && name[0] == '[' && name[1] >= '0' && name[1] <= '9' && name[2] == ']')
				return KeyCode.Keypad0 + (name[1] - '0');
			switch (name)
			{
				case "space": return KeyCode.Space;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "escape": return KeyCode.Escape;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		static float Axis(KeyCode plus, KeyCode plusAlt, KeyCode minus, KeyCode minusAlt)
		{
			float value = 0f;
			if (GetKey(plus) || GetKey(plusAlt))
				value += 1f;
			if (GetKey(minus) || GetKey(minusAlt))
				value -= 1f;
			return value;
		}
	}
}
