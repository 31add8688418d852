// Runs the game's frames at a fixed step and feeds it keys and clicks, as Unity's player did.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using DALTETEC.Core;

public class GameHost
{
	/// <summary>
	/// Each Engine.Step advances the game by this many seconds, so one simulated second is 50
	/// frames; Wait and the time printed by the screen command both convert with it.
	/// </summary>
	public const float Step = 0.02f;
	/// <summary>
	/// Counts every step taken since construction, including the boot frame; Run's screen command
	/// multiplies it by Step to print the game time.
	/// </summary>
	int frames;

	// Builds the boot scene; the game starts on the first frame.
	public GameHost(string siteLanguage = "en", int seed = 1, string dataDir = ".")
	{
		// The seed, language and data file paths are all set before the levels are registered and
		// the boot scene is loaded and stepped.
		Engine.Reset();
		UnityEngine.Random.seed = seed;
		Localizations.SiteLanguage = siteLanguage;
		// Both data files live under dataDir; with the default "." they are "./playerprefs.txt"
		// and "./highscores.txt".
		PlayerPrefs.FilePath = Path.Combine(dataDir, "playerprefs.txt");
		NorronorAPIManager.FilePath = Path.Combine(dataDir, "highscores.txt");
		// Registering before Engine.Load makes each level name known, so a level the game loads by
		// name is built by Levels.Build.
		Levels.Register();
		Engine.Load(() => { Scenes.BuildBoot(); Levels.Build("level_1"); });
		// After the boot frame frames is 1, so a screen command sent straight away reads 0.02 s.
		Frames(1);
	}

	/// <summary>
	/// Click and Screen both reach the game's display through this stage.
	/// </summary>
	public static pumpkin.display.Stage Stage { get { return pumpkin.display.MovieClipOverlayCameraBehaviour.instance.stage; } }

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++, frames++) Engine.Step(Step);
	}

	/// <summary>
	/// Seconds are rounded to whole frames with a minimum of one: 1 s gives 50 frames, and 0.001 s
	/// rounds to 0 and is raised to 1.
	/// </summary>
	public void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Step))); }

	public void Press(KeyCode key)
	{
		// The key is down for one frame and up for the next, so the game sees the press and the
		// release on separate frames; a press takes 0.04 s.
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}

	public void Hold(KeyCode key, float seconds)
	{
		// The key stays down for the whole wait and is then released for one frame, so "hold Space
		// 1" takes 51 frames.
		Input.SetKey(key, true);
		Wait(seconds);
		Input.SetKey(key, false);
		Frames(1);
	}

	public bool Click(string name)
	{
		// A frame is stepped whether or not a clip was found, so the click takes effect before the
		// next command runs.
		bool found = Stage.Click(name);
		Frames(1);
		return found;
	}

	public string Screen() { return Stage.Dump(); }

	// One command line: press KEY | hold KEY SECONDS | click NAME | wait SECONDS | screen
	public void Run(string line)
	{
		// A null separator array splits on whitespace, and RemoveEmptyEntries drops the gaps, so
		// "hold  Space   0.5" still gives three words.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0])
		{
			// A missing word throws IndexOutOfRangeException, an unknown key name
			// ArgumentException and a bad number FormatException; Main catches all three.
			case "press": Press(Key(w[1])); break;
			case "hold": Hold(Key(w[1]), Seconds(w[2])); break;
			case "click": if (!Click(w[1])) Console.WriteLine("no visible clip named " + w[1]); break;
			case "wait": Wait(Seconds(w[1])); break;
			// Game time uses the invariant culture with two decimals: 51 frames print as "1.02".
			case "screen": Console.WriteLine("--- screen at " + (frames * Step).ToString("0.00", CultureInfo.InvariantCulture) + " s ---\n" + Screen()); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	static KeyCode Key(string name)
	{
		// A single digit maps to its Alpha key ("5" gives Alpha5), because Enum.Parse would read a
		// bare "5" as the numeric value 5.
		if (name.Length == 1 && char.IsDigit(name[0])) return (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + name);
		// Other names are matched ignoring case, so "space" gives KeyCode.Space.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
	/// </summary>
	static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Main(string[] args)
	{
		string lang = "en";
		int seed = 1;
		bool verbose = false;
		for (int i = 0; i < args.Length; i++)
		{
			// "--lang" and "--seed" take the next argument; other arguments are ignored.
			if (args[i] == "--lang") lang = args[++i];
			else if (args[i] == "--seed") seed = int.Parse(args[++i]);
			else if (args[i] == "--verbose") verbose = true;
		}
		// Set before the host is built, so output during boot follows the flag too.
		Debug.Quiet = !verbose;
		GameHost host = new GameHost(lang, seed);
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			// Each command is echoed with "> " ahead of its own output, so the transcript pairs
			// commands with results.
			Console.WriteLine("> " + line.Trim());
			// A malformed command is reported and reading goes on; any other exception ends the
			// program.
			try { host.Run(line); }
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line.Trim()); }
		}
	}
}
