// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Keyboard state fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6,
		A = 97, B, C, D, H = 104, I, J, K, L, M, N, O, P, S = 115, T, W = 119, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad8 = 264, Keypad9,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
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
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

		// Unity's key names the game uses: "space" and the digits.
		static KeyCode KeyFromName(string name)
		{
			if (name == "space")
				return KeyCode.Space;
			return KeyCode.Alpha0 + (name[0] - '0');
		}

		// "Horizontal" or "Vertical".
		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal")
				return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
			return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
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
