// Shared helpers of the tests: a fresh game per test, driven through the host as a player drives it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	// A new game in a fresh data folder (progress and highscores), booted to the start page.
	public static GameHost Boot(string lang = "en", string dataDir = null)
	{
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

	public static T Find<T>(string tag) where T : Component
	{
		return GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
	}
}
