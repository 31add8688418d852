/*
 * Drives levels to their end pages by sending hits straight to characters through OnNotifyHit,
 * then checks the page labels, the scores, PlayerPrefs and the score file the game writes.
 * KnockOutEveryFoe sends the player's third combo move to each regular foe until the game manager
 * reports Finished. Punch sends a foe's punch to one target every 25 frames until any game-over
 * type is set. AtLevel starts from saved progress, so the later levels are reached without playing
 * through the earlier ones.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The end of a level: the reward, failed and final pages, the saved progress and the highscores.
public class RewardTests
{
	[Fact]
	public void WonLevelShowsTheRewardAndContinueLoadsTheNextLevel()
	{
		GameHost host = Play.Level1();
		KnockOutEveryFoe(host);
		host.Wait(6);

		SAB2_GameManager gm = Play.Find<SAB2_GameManager>("GameManagers");
		// The reward is recomputed from the game's own values, each truncated before it is
		// multiplied: a GameplayTime of 120.7 and energy of 80 give 480 + 1600 + 1900 = 3980.
		int timeScore = (int)gm.GameplayTime * 4;
		int energyScore = (int)Play.Find<HealthManager>("Player").HealthValue * 20;
		int total = 1900 + timeScore + energyScore;
		string page = host.Screen();
		Assert.Contains("tfLevelLabel: Level 1 completed!", page);
		Assert.Contains("tfCurrentScore: 1900", page);
		Assert.Contains("tfTimeSavedScore: " + timeScore, page);
		Assert.Contains("tfEnergyScore: " + energyScore, page);
		Assert.Contains("tfTotalScore: " + total, page);
		// Winning level 1 saves cl as 1 and ts as the total, which Continue reads later.
		Assert.Equal(1, PlayerPrefs.GetInt("cl"));
		Assert.Equal(total, PlayerPrefs.GetInt("ts"));

		Assert.True(host.Click("btContinue"));
		host.Wait(3);
		Assert.Equal("level_2", Application.loadedLevelName);
		// The level 2 HUD starts from the carried total.
		Assert.Contains("tfScore: " + total, host.Screen());
	}

	[Fact]
	public void TimeOutShowsTimesUpAndSpaceTriesTheLevelAgain()
	{
		GameHost host = Play.Level1();
		// Y leaves two seconds on the clock, so after eight seconds the time-out page is showing.
		host.Press(KeyCode.Y);
		Assert.Contains("tfLabel: Hurry up!", host.Screen());
		host.Wait(8);

		string page = host.Screen();
		Assert.Contains("tfLevelLabel: Time's up!", page);
		Assert.Contains("tfTryAgainLabel: Level failed", page);
		Assert.Contains("btTryAgain", page);
		Assert.Equal("0", File.ReadAllText(NorronorAPIManager.FilePath).Trim());

		// Space acts as Try again here, reloading level 1 with its tutorial popup.
		host.Press(KeyCode.Space);
		host.Wait(3);
		Assert.Equal("level_1", Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", host.Screen());
	}

	// The failed page names the cause, not the level: on the pianist's level a knock-out is no "pianist KO".
	[Fact]
	public void KnockedOutShowsTheFailedPageWithItsCause()
	{
		GameHost host = AtLevel(3);
		Punch(host, Play.Find<Character>("Player"));
		host.Wait(5);
		string page = host.Screen();
		Assert.Contains("tfTryAgainLabel: Level failed", page);
		// A knock-out shows no level label, unlike the time-out page.
		Assert.DoesNotContain("tfLevelLabel", page);
		// AtLevel saved a total of 1000, and the failed page writes it out unchanged.
		Assert.Equal("1000", File.ReadAllText(NorronorAPIManager.FilePath).Trim());

		Assert.True(host.Click("btTryAgain"));
		host.Wait(3);
		Assert.Equal("level_3", Application.loadedLevelName);
		host.Click("btPlayTutorial");
		host.Wait(4);
		// On the retry the hits go to the pianist instead, and the level ends with that cause in
		// the label.
		Punch(host, Object.FindObjectsOfType<Character>().First(c => c.IsPianist));
		host.Wait(5);
		Assert.Contains("tfTryAgainLabel: The pianist is KO!", host.Screen());

		Assert.True(host.Click("btMenu"));
		Assert.Contains("btPlaySP", host.Screen());
	}

	[Fact]
	public void LastLevelLeadsToTheFinalPageAndPlayAgainToTheStart()
	{
		// Level 7 is the last level: Space on its reward page opens the final page, plays the
		// endgame clip, writes the total and resets cl and ts to 0.
		GameHost host = AtLevel(7);
		KnockOutEveryFoe(host);
		host.Wait(6);
		Assert.Contains("tfLevelLabel: Level 7 completed!", host.Screen());
		int total = PlayerPrefs.GetInt("ts");

		host.Press(KeyCode.Space);
		string page = host.Screen();
		Assert.Contains("tfLevelLabel: All levels completed!", page);
		Assert.Contains("tfTotalScore: " + total, page);
		Assert.Contains(Play.Find<SAB2_OffgameSoundsManager>("Interface").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "offgame_endgame" && s.isPlaying);
		Assert.Equal(total.ToString(), File.ReadAllText(NorronorAPIManager.FilePath).Trim());
		Assert.Equal(0, PlayerPrefs.GetInt("cl"));
		Assert.Equal(0, PlayerPrefs.GetInt("ts"));

		// With progress cleared, the start page offers Play but no Continue.
		Assert.True(host.Click("btPlayAgain"));
		page = host.Screen();
		Assert.Contains("btPlaySP", page);
		Assert.DoesNotContain("btContinueSP", page);
	}

	// Menu on the last reward page keeps the level past the last one: the start page must not offer to continue it.
	[Fact]
	public void MenuAfterTheLastLevelOffersNoContinue()
	{
		GameHost host = AtLevel(7);
		KnockOutEveryFoe(host);
		host.Wait(6);
		// Menu on the last reward page, without pressing Space first, must also leave Continue off
		// the start page.
		Assert.True(host.Click("btMenu"));
		string page = host.Screen();
		Assert.Contains("btPlaySP", page);
		Assert.DoesNotContain("btContinueSP", page);
	}

	[Fact]
	public void ProgressSurvivesARestartAndContinueLoadsTheSavedLevel()
	{
		// Both boots share one data folder, so the progress saved by the first game is what the
		// second game reads.
		string dir = Directory.CreateTempSubdirectory("sb2").FullName;
		GameHost host = Play.Boot(dataDir: dir);
		host.Click("btPlaySP");
		host.Wait(3);
		host.Click("btPlayTutorial");
		host.Wait(4);
		KnockOutEveryFoe(host);
		host.Wait(6);
		int total = PlayerPrefs.GetInt("ts");

		host = Play.Boot(dataDir: dir);
		Assert.True(host.Click("btContinueSP"));
		host.Wait(3);
		Assert.Equal("level_2", Application.loadedLevelName);
		Assert.Contains("tfScore: " + total, host.Screen());
	}

	// The player's combo finisher reaches every foe on the floor (the hit PlayerCombatLogic sends), until the last one is down.
	static void KnockOutEveryFoe(GameHost host)
	{
		Character player = Play.Find<Character>("Player");
		MovelistManager moves = Play.Find<MovelistManager>("GameManagers");
		NPCsManager npcs = Play.Find<NPCsManager>("NPCsManager");
		SAB2_GameManager gm = Play.Find<SAB2_GameManager>("GameManagers");
		// The loop runs at most 100 rounds of 10 frames and stops as soon as any game-over type is
		// set; the assert then requires that type to be Finished.
		for (int i = 0; i < 100 && gm.GameOverType == SAB2_GameManager.GameOverTypes.None; i++)
		{
			// ToList walks a copy, so changes that a hit makes to ActiveNpcs do not disturb the
			// loop.
			foreach (Character npc in npcs.ActiveNpcs.ToList())
			{
				// The pianist and the girl are skipped; hitting the pianist fails the level, as
				// the knock-out test shows.
				if (npc.IsDead || npc.IsPianist || npc.IsGirl)
					continue;
				MovelistManager.HitData hit = new MovelistManager.HitData();
				hit.moveData = moves.GetMoveData(MovelistManager.MoveTypes.attackThree);
				hit.hitByWho = player;
				hit.whoWasHit = npc;
				hit.hitDirection = (npc.transform.position - player.transform.position).normalized;
				// SendMessage delivers the hit as if combat had landed it, pointing from the
				// player toward the foe.
				npc.gameObject.SendMessage("OnNotifyHit", hit);
			}
			host.Frames(10);
		}
		Assert.Equal(SAB2_GameManager.GameOverTypes.Finished, gm.GameOverType);
	}

	// A foe's punch reaches the target (the hit NPCs send) every half second, until the level is lost.
	static void Punch(GameHost host, Character target)
	{
		MovelistManager moves = Play.Find<MovelistManager>("GameManagers");
		NPCsManager npcs = Play.Find<NPCsManager>("NPCsManager");
		SAB2_GameManager gm = Play.Find<SAB2_GameManager>("GameManagers");
		for (int i = 0; i < 100 && gm.GameOverType == SAB2_GameManager.GameOverTypes.None; i++)
		{
			// The first living regular foe is used as the attacker; if none is left, the round
			// only waits.
			Character foe = npcs.ActiveNpcs.FirstOrDefault(c => !c.IsDead && !c.IsPianist && !c.IsGirl);
			if (foe != null)
			{
				MovelistManager.HitData hit = new MovelistManager.HitData();
				hit.moveData = moves.GetMoveData(MovelistManager.MoveTypes.NPCPunchAttack);
				hit.hitByWho = foe;
				hit.whoWasHit = target;
				hit.hitDirection = (target.transform.position - foe.transform.position).normalized;
				target.gameObject.SendMessage("OnNotifyHit", hit);
			}
			host.Frames(25);
		}
		// Any game-over type ends the loop, so the caller checks which page it led to.
		Assert.NotEqual(SAB2_GameManager.GameOverTypes.None, gm.GameOverType);
	}
}
