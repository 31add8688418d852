// The in-game popups (pause, help, quit) and the developer cheat keys, driven as a player drives them.
using System.Linq;
using UnityEngine;
using DALTETEC.Core;
using Xunit;

public class PauseTests
{
	// What must stand still while the game is paused: the clock, the player's energy and where everyone stands.
	static string Frozen(GameHost host)
	{
		// Reads the clock from the screen dump, not from the game, so the check covers what the
		// HUD shows; First throws if no line holds tfTime:.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		NPCsManager npcs = Play.Find<NPCsManager>("NPCsManager");
		string time = host.Screen().Split('\n').First(l => l.Contains("tfTime:"));
		return time + " hp=" + player.GetComponent<HealthManager>().HealthValue + " at " + player.transform.position
			+ " foes " + string.Join(" ", npcs.ActiveNpcs.Select(n => n.transform.position.ToString()));
	}

	[Fact]
	public void PauseByKeyAndButtonsFreezesTheFightUntilResumed()
	{
		// Lets the fight run three seconds before the first pause, so the clock, energy and foe
		// positions have values that can be compared.
		GameHost host = Play.Level1();
		host.Wait(3);

		// P toggles the popup: the first press opens it in its paused state, and the second press
		// further down closes it.
		host.Press(KeyCode.P);
		string paused = host.Screen();
		Assert.Contains("mcPopupIngame [paused]", paused);
		Assert.Contains("tfPopup: Game paused", paused);
		Assert.Contains("btPlay [up]", paused);
		// The clock text, energy and every foe position are joined into one string, so drift in
		// any of them during the two paused seconds breaks the equality.
		string before = Frozen(host);
		host.Wait(2);
		Assert.Equal(before, Frozen(host));

		host.Press(KeyCode.P);
		Assert.DoesNotContain("mcPopupIngame", host.Screen());
		host.Wait(1);
		// One second after resuming, at least one part of the snapshot must differ, which shows
		// that the earlier equality came from the pause and not from a scene where nothing moved.
		Assert.NotEqual(before, Frozen(host));

		// The toolbar button is the second way into the pause; Click reports whether it reached
		// the element, so each click is asserted.
		Assert.True(host.Click("btPause"));
		Assert.Contains("mcPopupIngame [paused]", host.Screen());
		before = Frozen(host);
		host.Wait(1);
		Assert.Equal(before, Frozen(host));
		Assert.True(host.Click("btPlay"));
		Assert.DoesNotContain("mcPopupIngame", host.Screen());
		Assert.Contains("btPause [up]", host.Screen());

		// A third route: btPlayPopup also resumes, and here the master time source is checked
		// rather than the snapshot.
		Assert.True(host.Click("btPause"));
		Assert.True(host.Click("btPlayPopup"));
		Assert.DoesNotContain("mcPopupIngame", host.Screen());
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
	}

	[Fact]
	public void FlyerOnScreenWaitsOutThePause()
	{
		GameHost host = Play.Level1();
		// Y sets the clock to 0:02, as the developer-key test shows, and the Hurry up! flyer
		// appears.
		host.Press(KeyCode.Y);
		Assert.Contains("tfLabel: Hurry up!", host.Screen());

		host.Press(KeyCode.P);
		// The flyer survives two paused seconds but is gone one second after resuming, so its
		// lifetime counts only unpaused time.
		host.Wait(2);
		Assert.Contains("tfLabel: Hurry up!", host.Screen());

		host.Press(KeyCode.P);
		host.Wait(1);
		Assert.DoesNotContain("tfLabel: Hurry up!", host.Screen());
	}

	[Fact]
	public void HelpPausesAndQuitAsksFirst()
	{
		GameHost host = Play.Level1();

		// Help from the in-game toolbar opens the same popup in its help state and pauses the
		// master time source; P closes it just as it closes the pause popup.
		Assert.True(host.Click("btHelp"));
		string help = host.Screen();
		Assert.Contains("mcPopupIngame [help]", help);
		Assert.Contains("tfHelp1: Move with the ARROW keys", help);
		Assert.True(TimeManager.Instance.MasterSource.IsPaused);
		host.Press(KeyCode.P);
		Assert.DoesNotContain("mcPopupIngame", host.Screen());
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);

		// Quit asks first, with time paused; btNo returns to the running level and keeps the
		// in-game UI on screen.
		Assert.True(host.Click("btQuit"));
		Assert.Contains("tfPopup: Quit the game?", host.Screen());
		Assert.True(TimeManager.Instance.MasterSource.IsPaused);
		Assert.True(host.Click("btNo"));
		Assert.DoesNotContain("mcPopupIngame", host.Screen());
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
		Assert.Contains("<mcIngameClass>", host.Screen());

		// btYes leaves the level for the start page, and time must not stay paused there.
		Assert.True(host.Click("btQuit"));
		Assert.True(host.Click("btYes"));
		host.Wait(1);
		Assert.Contains("btPlaySP", host.Screen());
		Assert.DoesNotContain("<mcIngameClass>", host.Screen());
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
	}

	/// <summary>
	/// Returns the game time that passes in one host second after the key; with Alpha1 a start of
	/// 12.0 ends near 12.1, giving the expected 0.1.
	/// </summary>
	static float TimeIn(GameHost host, KeyCode key)
	{
		host.Press(key);
		float start = TimeManager.Instance.MasterSource.TotalTime;
		host.Wait(1);
		return TimeManager.Instance.MasterSource.TotalTime - start;
	}

	[Fact]
	public void CheatKeysReachWhatTheyDriveDuringPlay()
	{
		GameHost host = Play.Level1();

		// The trailing newline demands exactly 0, so a value such as 0.9 cannot match before
		// Keypad8 fills the bar.
		Assert.Contains("mcSpecialBar scaleX=0\n", host.Screen());
		host.Press(KeyCode.Keypad8);
		Assert.Contains("mcSpecialBar scaleX=0.9", host.Screen());

		// The third argument compares to two decimal places, so any result that rounds to 0.10
		// passes.
		Assert.Equal(0.1f, TimeIn(host, KeyCode.Alpha1), 2);
		Assert.Equal(1f, TimeIn(host, KeyCode.Alpha2), 2);
		Assert.Equal(2f, TimeIn(host, KeyCode.Alpha3), 2);
		// Alpha2 restores a speed of 1 so that the later waits run one game second per host
		// second.
		host.Press(KeyCode.Alpha2);

		// The final T resets the clock to 9:59 so that the level cannot time out during the steps
		// that follow.
		host.Press(KeyCode.T);
		Assert.Contains("tfTime: 9:59", host.Screen());
		host.Press(KeyCode.Y);
		Assert.Contains("tfTime: 0:02", host.Screen());
		host.Press(KeyCode.T);

		SAB2_SoundsManager sounds = Play.Find<SAB2_SoundsManager>("MainCamera");
		// The camera carries several AudioSources, so the music source is picked out by its clip;
		// M mutes it by setting its volume to 0.
		AudioSource music = sounds.GetComponents<AudioSource>().First(s => s.clip == sounds.ingameMusic);
		Assert.Equal(1f, music.volume);
		host.Press(KeyCode.M);
		Assert.Equal(0f, music.volume);

		// After each key the hat is searched for under the head anchor bone, so a hat parented
		// anywhere else fails the check.
		Transform head = Play.Find<Character>("Player").hatAnchorBoneTr;
		Assert.NotNull(head.GetComponentInChildren<Hat>());
		host.Press(KeyCode.O);
		Assert.Null(head.GetComponentInChildren<Hat>());
		host.Wait(2);
		host.Press(KeyCode.I);
		Assert.NotNull(head.GetComponentInChildren<Hat>());

		// The keypad keys jump straight to the end pages: Keypad0 to the win page, Keypad1 to the
		// failed page, Keypad2 to the final page, and Keypad9 back into level 1 with its tutorial
		// popup.
		host.Press(KeyCode.Keypad0);
		Assert.Contains("tfLevelLabel: Level 1 completed!", host.Screen());
		host.Press(KeyCode.Keypad1);
		Assert.Contains("tfTryAgainLabel: Level failed", host.Screen());
		host.Press(KeyCode.Keypad2);
		Assert.Contains("tfLevelLabel: All levels completed!", host.Screen());
		host.Press(KeyCode.Keypad9);
		Assert.Contains("<mcIngameClass>", host.Screen());
		Assert.Contains("btPlayTutorial", host.Screen());
	}

	// The developer keys that reach the props of levels 2 and 3: the jail door's shake and slam, the lamps' swing.
	[Fact]
	public void DoorAndLampCheatKeysReachTheirProps()
	{
		// From the start page, Keypad9 then Keypad0 reaches level 1's reward page, and Continue
		// loads the next level; the second Keypad0 and Continue below reach the level after it.
		GameHost host = Play.Boot();
		host.Press(KeyCode.Keypad9);
		host.Press(KeyCode.Keypad0);
		Assert.True(host.Click("btContinue"));
		host.Wait(3);
		Assert.True(host.Click("btPlayTutorial"));
		host.Wait(4);
		// The door's Animation component is read once and then checked after each key: B plays the
		// shake and N plays the slam.
		Animation door = GameObject.Find("jaildoor_left").animation;
		host.Press(KeyCode.B);
		Assert.True(door.IsPlaying("jaildoor_shake_left"));
		host.Press(KeyCode.N);
		Assert.True(door.IsPlaying("jaildoor_slam_left"));

		host.Press(KeyCode.Keypad0);
		Assert.True(host.Click("btContinue"));
		host.Wait(3);
		Assert.True(host.Click("btPlayTutorial"));
		host.Wait(4);
		host.Press(KeyCode.L);
		// Every lamp in the scene must be animating after L, checked through each lamp's animated
		// part.
		Assert.All(Object.FindObjectsOfType<Lamp_Behaviour>(), l => Assert.True(l.animatedPart.animation.isPlaying));
	}
}
