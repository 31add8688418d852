// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Levels are built by builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		const int LoadFrames = 2;

		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static AsyncOperation pendingLoad;
		static string pendingLevel;
		static int pendingFrames;

		public static string loadedLevelName { get; private set; } = "";

		public static void RegisterLevel(string name, Action builder)
		{
			levels[name] = builder;
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return levels.ContainsKey(levelName);
		}

		public static float GetStreamProgressForLevel(string levelName)
		{
			return levels.ContainsKey(levelName) ? 1f : 0f;
		}

		// The load happens at the start of a later frame; progress goes 0 -> 1 meanwhile.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			pendingLoad = new AsyncOperation();
			pendingLevel = levelName;
			pendingFrames = 0;
			return pendingLoad;
		}

		/// <summary>
		/// Prints the script to the console, where Unity's web player would run it in the page.
		/// </summary>
		public static void ExternalEval(string script)
		{
			Console.WriteLine("Application.ExternalEval: " + script);
		}

		internal static void UpdateLoad()
		{
			if (pendingLoad == null)
				return;
			pendingFrames++;
			if (pendingFrames < LoadFrames)
			{
				pendingLoad.progress = (float)pendingFrames / LoadFrames;
				return;
			}
			AsyncOperation op = pendingLoad;
			string name = pendingLevel;
			pendingLoad = null;
			Engine.UnloadScene();
			loadedLevelName = name;
			Engine.Load(levels[name]);
			op.progress = 1f;
			op.isDone = true;
		}

		internal static void Reset()
		{
			levels.Clear();
			pendingLoad = null;
			loadedLevelName = "";
		}
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}
