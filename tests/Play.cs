// Shared helpers of the tests: a fresh game per test, driven through the host as a player drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test drives the one static game (Input, PlayerPrefs, the clock and the scenes), which is
/// why parallel test runs are turned off above.
/// </summary>
public static class Play
{
	// A new game in a fresh data folder (progress and highscores), booted to the start page.
	public static GameHost Boot(string lang = "en", string dataDir = null)
	{
		// A new temp folder per game keeps saved progress from leaking between tests; passing one
		// in lets a second boot read what a first one saved.
		dataDir = dataDir ?? Directory.CreateTempSubdirectory("sb2").FullName;
		Debug.Quiet = true;
		GameHost host = new GameHost(lang, 1, dataDir);
		host.Wait(0.5f);
		return host;
	}

	// From the start page into level_1's fight: Play, the loading page, the tutorial popup, Ready?/Brawl!
	public static GameHost Level1()
	{
		GameHost host = Boot();
		Assert.True(host.Click("btPlaySP"));
		host.Wait(3);
		Assert.True(host.Click("btPlayTutorial"));
		host.Wait(4);
		return host;
	}

	// A new game whose saved progress is the given level (total score 1000), through Continue into its fight.
	public static GameHost AtLevel(int level)
	{
		string dir = Directory.CreateTempSubdirectory("sb2").FullName;
		// "cl" holds the levels already completed, so AtLevel(3) writes cl 2 and Continue must
		// load level_3.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "cl\t" + (level - 1) + "\nts\t1000\n");
		GameHost host = Boot("en", dir);
		Assert.True(host.Click("btContinueSP"));
		host.Wait(3);
		Assert.Equal("level_" + level, Application.loadedLevelName);
		Assert.True(host.Click("btPlayTutorial"));
		host.Wait(4);
		return host;
	}

	public static T Find<T>(string tag) where T : Component
	{
		return GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
	}

	public static Character Player { get { return Find<Character>("Player"); } }
	public static NPCsManager Npcs { get { return Find<NPCsManager>("NPCsManager"); } }

	// Runs frames, calling look() after each; returns what it recorded.
	public static List<T> Watch<T>(GameHost host, int frames, Func<T> look)
	{
		List<T> seen = new List<T>();
		for (int i = 0; i < frames; i++)
		{
			// look runs after every frame, so the list holds exactly frames entries.
			host.Frames(1);
			seen.Add(look());
		}
		return seen;
	}

	// Runs act with the game's log captured; returns the script exceptions it logged (the frame goes on after one).
	public static string Exceptions(Action act)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Debug.Quiet = false;
		try { act(); }
		finally { Debug.Quiet = true; Console.SetOut(console); }
		return string.Join("\n", log.ToString().Split('\n').Where(l => l.Contains("Exception")));
	}

	// Holds the arrows toward d, each axis beyond the dead zone (none for a zero vector).
	public static void Steer(Vector3 d, float dead)
	{
		// An axis within plus or minus dead holds neither arrow; with dead 0 any nonzero part
		// holds one.
		Input.SetKey(KeyCode.LeftArrow, d.x < -dead);
		Input.SetKey(KeyCode.RightArrow, d.x > dead);
		Input.SetKey(KeyCode.DownArrow, d.z < -dead);
		Input.SetKey(KeyCode.UpArrow, d.z > dead);
	}
}
