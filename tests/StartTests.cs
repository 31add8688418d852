/*
 * Boots a fresh game and checks the start page through the screen dump and clicks: the Play route
 * into level 1's intro, the help page, the sound switch, the language flag and the outbound links.
 * Each test gets its own host from Play.Boot with a new data folder, so there is no saved progress
 * to continue.
 */
using System;
using System.IO;
using DALTETEC.Core;
using Xunit;

// The start page and the way into level 1.
public class StartTests
{
	[Fact]
	public void StartPageShowsAndPlayLeadsIntoLevel1()
	{
		GameHost host = Play.Boot();
		string start = host.Screen();
		Assert.Contains("tfLabel: Play", start);
		Assert.Contains("btHighscore", start);
		Assert.Contains("mcNorronor", start);
		// A new data folder has no saved level, and an English boot shows no language flags.
		Assert.DoesNotContain("btContinueSP", start);
		Assert.DoesNotContain("mcLangFlags", start);

		host.Click("btPlaySP");
		host.Wait(3);
		Assert.Equal("level_1", UnityEngine.Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", host.Screen());

		host.Click("btPlayTutorial");
		// The intro labels show only briefly, so the screen is sampled every 0.1 s for four
		// seconds and the dumps are joined before searching.
		string intro = "";
		for (int i = 0; i < 40; i++)
		{
			host.Wait(0.1f);
			intro += host.Screen();
		}
		Assert.Contains("Ready?", intro);
		Assert.Contains("BRAWL!", intro);
		Assert.Equal(SAB2_GameManager.GameStates.Running, Play.Find<SAB2_GameManager>("GameManagers").GameState);
		// tfTime: 4:5 matches any time from 4:50 to 4:59.
		Assert.Contains("tfTime: 4:5", host.Screen());
	}

	[Fact]
	public void HelpOpensAndBackCloses()
	{
		GameHost host = Play.Boot();
		host.Click("btHelp");
		Assert.Contains("tfHelp7: When the rage bar is full", host.Screen());
		host.Click("btBack");
		Assert.DoesNotContain("tfHelp7", host.Screen());
		Assert.Contains("btPlaySP", host.Screen());
	}

	[Fact]
	public void SoundSwitchesOffAndOn()
	{
		GameHost host = Play.Boot();
		host.Click("btSoundOn");
		Assert.Contains("btSoundOff", host.Screen());
		// One button switches off both the sound effects and the music.
		Assert.False(SoundsManager.Instance.SoundsActive);
		Assert.False(SoundsManager.Instance.MusicActive);
		host.Click("btSoundOff");
		Assert.Contains("btSoundOn", host.Screen());
		Assert.True(SoundsManager.Instance.SoundsActive);
		Assert.True(SoundsManager.Instance.MusicActive);
	}

	[Fact]
	public void FlagSwitchesBetweenSiteLanguageAndEnglish()
	{
		// With Italian as the site language the page starts in Italian and the flag offers EN;
		// each click swaps both the text and the flag.
		GameHost host = Play.Boot("it");
		Assert.Contains("tfLabel: Gioca", host.Screen());
		Assert.Contains("mcLangFlags [EN]", host.Screen());
		host.Click("mcLangFlags");
		Assert.Contains("tfLabel: Play", host.Screen());
		Assert.Contains("mcLangFlags [IT]", host.Screen());
		host.Click("mcLangFlags");
		Assert.Contains("tfLabel: Gioca", host.Screen());
	}

	[Fact]
	public void LinksOpenThePortalAndHighscoreListsTheTable()
	{
		GameHost host = Play.Boot();
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// The links and the highscore page print to the console, so output is captured; finally
		// restores the console even if a click throws.
		Console.SetOut(output);
		try
		{
			host.Click("btMoreGames");
			host.Click("mcNorronor");
			host.Click("btHighscore");
		}
		finally
		{
			Console.SetOut(console);
		}
		string printed = output.ToString();
		// Splitting on the window.open call and subtracting one counts how often it appears: two
		// of the three clicks must open the portal.
		Assert.Equal(2, printed.Split("window.open('http://www.norronor.com'").Length - 1);
		Assert.Contains("HIGHSCORES", printed);
	}
}
