// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Log lines go to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Silences the console (the player never saw Unity's).
		public static bool Quiet;

		public static void Log(object message)
		{
			if (!Quiet)
				Console.WriteLine(Text(message));
		}

		public static void LogError(object message)
		{
			if (!Quiet)
				Console.WriteLine("ERROR: " + Text(message));
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}	}
}
