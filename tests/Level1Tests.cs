/*
 * Level 1 is played through a GameHost from Play.Level1, by pressing and holding the player's keys
 * and stepping frames, and the tests then check the player, the NPCs and the screen text. Nearest
 * and KnockOutNearest pick the closest living foe, walk to it and punch it down, and the wave
 * tests start from that knock-out. Keys set with Input.SetKey stay down until a test clears them.
 * Up raises z and Down lowers it, as both the steering and the running test show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Level 1's fight, played through the host's scenes with the player's keys.
public class Level1Tests
{

	/// <summary>
	/// Closest living NPC to the player by straight-line distance, height included; First throws
	/// when no living NPC is active.
	/// </summary>
	static Character Nearest()
	{
		Vector3 p = Player.transform.position;
		return Npcs.ActiveNpcs.Where(n => !n.IsDead).OrderBy(n => (n.transform.position - p).magnitude).First();
	}

	// Walks the player to the nearest foe and punches it until it is down.
	static Character KnockOutNearest(GameHost host)
	{
		// The foe is chosen once, so the loop sticks to it even if another comes nearer, for at
		// most 400 passes.
		Character foe = Nearest();
		for (int i = 0; i < 400 && !foe.IsDead; i++)
		{
			Vector3 d = foe.transform.position - Player.transform.position;
			// Beyond 1.3 units the player steps for 0.1 s along the larger of the x and z gaps: a
			// gap of (2, 0, -0.5) holds RightArrow, and a gap of (0.2, 0, 1) holds UpArrow.
			if (d.magnitude > 1.3f)
				host.Hold(Mathf.Abs(d.x) > Mathf.Abs(d.z) ? (d.x > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow) : (d.z > 0 ? KeyCode.UpArrow : KeyCode.DownArrow), 0.1f);
			else
				host.Press(KeyCode.X);
		}
		Assert.True(foe.IsDead);
		return foe;
	}

	[Fact]
	public void ArrowsMoveThePlayer()
	{
		GameHost host = Play.Level1();
		Vector3 start = Player.transform.position;
		Input.SetKey(KeyCode.DownArrow, true);
		// The key stays held through all 40 samples. The player must run at least once, end at
		// least 0.8 lower in z, and be idle 0.5 s after release.
		List<bool> running = Watch(host, 40, () => Player.IsRunning);
		Input.SetKey(KeyCode.DownArrow, false);
		host.Wait(0.5f);
		Assert.Contains(true, running);
		Assert.True(start.z - Player.transform.position.z > 0.8f);
		Assert.True(Player.IsIdle);
	}

	[Fact]
	public void PunchComboChainsThreeHitsAndTheHeavyOneKnocksTheHatOff()
	{
		GameHost host = Play.Level1();
		Character foe = Nearest();
		Hat hat = foe.GetComponentInChildren<Hat>();
		List<MovelistManager.MoveTypes> moves = new List<MovelistManager.MoveTypes>();
		List<float> fxTurns = new List<float>();
		for (int i = 0; i < 16; i++)
		{
			host.Press(KeyCode.X);
			moves.AddRange(Watch(host, 8, () => {
				fxTurns.AddRange(UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.Contains("Hit"))
					.Select(p => Quaternion.Angle(Quaternion.identity, p.transform.localRotation)));
				return Player.CurrentMovement.moveData.moveType;
			}));
		}
		// Distinct keeps first appearances in order, so the first three attacks seen, with none
		// skipped, must be the combo's three steps in turn. Health of 60 or less from 160 means
		// the combo dealt at least 100.
		List<MovelistManager.MoveTypes> order = moves.Distinct().ToList();
		Assert.Equal(new[] { MovelistManager.MoveTypes.attackOne, MovelistManager.MoveTypes.attackTwo, MovelistManager.MoveTypes.attackThree },
			order.Where(m => m != MovelistManager.MoveTypes.none).Take(3));
		Assert.True(foe.GetComponent<HealthManager>().HealthValue <= 160 - 100);
		// A hat with no parent has come off the foe.
		Assert.Null(hat.transform.parent);
		// each hit effect is turned at random, anywhere in a whole turn
		Assert.Contains(fxTurns, turn => turn > 20);
	}

	[Fact]
	public void BlockTakesPunchesWithoutDamage()
	{
		GameHost host = Play.Level1();
		Input.SetKey(KeyCode.Z, true);
		List<bool> blockHits = Watch(host, 150, () => Player.IsBlockHit);
		Assert.True(Player.IsBlocking);
		Assert.Contains(true, blockHits);
		Assert.Equal(100, Player.GetComponent<HealthManager>().HealthValue);
		Input.SetKey(KeyCode.Z, false);
		host.Wait(0.5f);
		Assert.False(Player.IsBlocking);
	}

	[Fact]
	public void GrabAnNpcAndThrowIt()
	{
		GameHost host = Play.Level1();
		Character foe = Nearest();
		// The first C must grab the foe that Nearest picked before the wait. The second C throws
		// it, which shows as IsLaunched.
		host.Wait(0.3f);
		host.Press(KeyCode.C);
		List<bool> grabbed = Watch(host, 30, () => foe.IsGrabbed);
		Assert.Contains(true, grabbed);
		Assert.True(Player.IsGrabbingSomething);
		host.Press(KeyCode.C);
		List<bool> launched = Watch(host, 60, () => foe.IsLaunched);
		Assert.Contains(true, launched);
		host.Wait(1);
		Assert.False(Player.IsGrabbingSomething);
		Assert.True(foe.GetComponent<HealthManager>().HealthValue < 160);
	}

	[Fact]
	public void SpecialMoveFiresWhenTheBarIsFull()
	{
		GameHost host = Play.Level1();
		RageController rage = Player.GetComponent<RageController>();
		host.Press(KeyCode.Space);
		host.Wait(0.5f);
		Assert.False(Player.IsDoingSpecialMove);
		while (!rage.RageReady)
			host.Press(KeyCode.Keypad8);
		Assert.Contains("Special move ready!", host.Screen());
		host.Press(KeyCode.Space);
		List<bool> special = Watch(host, 100, () => Player.IsDoingSpecialMove);
		Assert.Contains(true, special);
		Assert.InRange(rage.Rage, 0, 9);
		Assert.DoesNotContain("Special move ready!", host.Screen());
	}

	[Fact]
	public void PunchesLowerTheEnergyBars()
	{
		GameHost host = Play.Level1();
		host.Wait(2);
		Assert.True(Player.GetComponent<HealthManager>().HealthValue < 100);
		// Screen lines follow MovieClip.Dump: a clip's name, then its frame in brackets if set,
		// then scaleX to two decimals, which is left out when it is exactly 1. So the orange bar
		// must read 0.9 or 0.9x. After the punches, the foe's bar must be below 1 but not at 0,
		// since 0 prints with no decimals.
		Assert.Matches("mcOrangeBar scaleX=0\\.9", host.Screen());
		for (int i = 0; i < 5; i++)
			host.Press(KeyCode.X);
		host.Wait(0.5f);
		Assert.Matches("mcEnemyBarFill scaleX=0\\.[0-9]", host.Screen());
	}

	[Fact]
	public void BeatenNpcScoresBlinksLeavesAndTheNextWaveWalksIn()
	{
		GameHost host = Play.Level1();
		Character foe = KnockOutNearest(host);
		host.Frames(1);
		Assert.Contains("tfScore: 100", host.Screen());
		Assert.Contains("tfScore: 18", host.Screen());
		// Single fails unless exactly one NPC is entering. The entrant starts beyond Levels.TopZ
		// and must be inside, no longer entering, once the beaten foe is seen blinking.
		Character entrant = Npcs.ActiveNpcs.Single(n => n.IsEntrance);
		Assert.True(entrant.transform.position.z > Levels.TopZ);
		Assert.Contains(true, Watch(host, 150, () => foe.IsDeadBlinking));
		Assert.False(entrant.IsEntrance);
		Assert.True(entrant.transform.position.z < Levels.TopZ);
		host.Wait(3);
		Assert.False(foe.gameObject.active);
		Assert.DoesNotContain(foe, Npcs.ActiveNpcs);
	}

	[Fact]
	public void DoorEntrantWalksAroundPropsToOneGrabsItAndThrowsIt()
	{
		GameHost host = Play.Level1();
		KnockOutNearest(host);
		host.Frames(1);
		Character entrant = Npcs.ActiveNpcs.Single(n => n.IsEntrance);
		SAB2_Object[] props = UnityEngine.Object.FindObjectsOfType<SAB2_Object>();
		bool grabbed = false, thrown = false;
		// Both flags only turn true, and a throw counts only after a grab. The loop ends at the
		// throw or after 400 frames.
		for (int i = 0; i < 400 && !thrown; i++)
		{
			host.Frames(1);
			grabbed |= entrant.IsGrabbingSomething;
			thrown |= grabbed && entrant.IsThrowing;
			// Until it grabs, a point 0.5 above the entrant's position must lie in no idle prop's
			// collider bounds, so it has to walk around them.
			Vector3 feet = entrant.transform.position + Vector3.up * 0.5f;
			if (!grabbed)
				Assert.DoesNotContain(props, o => o.objectState == SAB2_Object.ObjectStates.idle && o.collider.bounds.Contains(feet));
		}
		Assert.True(grabbed);
		Assert.True(thrown);
	}
}
