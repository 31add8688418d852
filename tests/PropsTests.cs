// Props, bonuses and the water trough in level 1, played through the host's scenes with the player's keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class PropsTests
{
	static SAB2_GameManager Game { get { return Play.Find<SAB2_GameManager>("GameManagers"); } }

	static SAB2_Object Prop(string name)
	{
		return GameObject.Find(name).GetComponent<SAB2_Object>();
	}

	static Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0, v.z);
	}

	// Holds the arrows toward the spot, across first, then up or down, until the player stands on it.
	static void WalkTo(GameHost host, float x, float z)
	{
		// At most 300 frames; the spot counts as reached within 0.15 on both axes, and running out
		// of frames is not asserted here.
		for (int i = 0; i < 300; i++)
		{
			Vector3 d = new Vector3(x, 0, z) - Flat(Player.transform.position);
			if (Mathf.Abs(d.x) <= 0.15f && Mathf.Abs(d.z) <= 0.15f)
				break;
			// One axis at a time, so the player never walks diagonally.
			Steer(Mathf.Abs(d.x) > 0.15f ? new Vector3(d.x, 0, 0) : new Vector3(0, 0, d.z), 0);
			host.Frames(1);
		}
		// Releases every arrow and runs a frame so the player comes to rest.
		Steer(Vector3.zero, 0);
		host.Frames(1);
	}

	// Walks up to the spot just south of the prop: the player ends facing it.
	static void WalkUpTo(GameHost host, SAB2_Object prop)
	{
		Vector3 p = prop.transform.position;
		WalkTo(host, p.x, p.z - 1.3f);
		// The short hold north turns the player toward the prop without walking into it.
		host.Hold(KeyCode.UpArrow, 0.1f);
	}

	static void Grab(GameHost host, SAB2_Object prop)
	{
		WalkUpTo(host, prop);
		host.Press(KeyCode.C);
		// Time for the lift to finish before its state is checked.
		host.Wait(0.6f);
		Assert.Equal(SAB2_Object.ObjectStates.lifted, prop.objectState);
		Assert.Same(Player, prop.GrabbedBy);
		Assert.True(Player.IsGrabbingSomething);
	}

	// Punches until the prop breaks.
	static void PunchToPieces(GameHost host, SAB2_Object prop)
	{
		WalkUpTo(host, prop);
		// At most 60 punches four frames apart; stops as soon as the prop leaves idle.
		for (int i = 0; i < 60 && prop.objectState == SAB2_Object.ObjectStates.idle; i++)
		{
			host.Press(KeyCode.X);
			host.Frames(4);
		}
		Assert.Equal(SAB2_Object.ObjectStates.destroyed, prop.objectState);
	}

	[Fact]
	public void CPicksUpAPropAndASecondPressThrowsItThroughTheAir()
	{
		GameHost host = Play.Level1();
		SAB2_Object chair = Prop("Chair_1");
		Grab(host, chair);
		Assert.Same(Player.objectAnchorBoneTr, chair.transform.parent);

		host.Press(KeyCode.C);
		Vector3 from = Vector3.zero;
		float farthest = 0;
		for (int i = 0; i < 100 && chair.objectState != SAB2_Object.ObjectStates.destroyed; i++)
		{
			host.Frames(1);
			if (chair.objectState != SAB2_Object.ObjectStates.launched)
				continue;
			// Zero marks "not launched yet"; from is the first position seen in flight.
			if (from == Vector3.zero)
				from = Flat(chair.transform.position);
			farthest = Mathf.Max(farthest, (Flat(chair.transform.position) - from).magnitude);
		}
		Assert.NotEqual(Vector3.zero, from);
		Assert.True(farthest > 1.5f, "flew " + farthest + " m");
		Assert.Equal(SAB2_Object.ObjectStates.destroyed, chair.objectState);
		Assert.False(chair.gfxMdl.active);
		Assert.False(Player.IsGrabbingSomething);
	}

	[Fact]
	public void ThrownPropHurtsTheNpcItMeetsAndBreaks()
	{
		GameHost host = Play.Level1();
		SAB2_Object chair = Prop("Chair_1");
		Grab(host, chair);

		// walk at the nearest foe and throw when it is close in front
		Character foe = null;
		for (int i = 0; i < 200; i++)
		{
			Vector3 p = Player.transform.position;
			// The nearest living foe is picked again every frame; First throws once none is left
			// alive.
			foe = Npcs.ActiveNpcs.Where(n => !n.IsDead).OrderBy(n => (n.transform.position - p).magnitude).First();
			Vector3 d = Flat(foe.transform.position - p);
			if (d.magnitude < 1.5f && Vector3.Angle(Player.transform.forward, d) < 30)
				break;
			// An axis is held only while it exceeds 40% of the distance: for d = (3, 0, 1), dead
			// is 0.4 × 3.16 = 1.26, so only Right is held.
			Steer(d, 0.4f * d.magnitude);
			host.Frames(1);
		}
		Steer(Vector3.zero, 0);
		HealthManager foeHealth = foe.GetComponent<HealthManager>();
		float before = foeHealth.HealthValue;
		host.Press(KeyCode.C);
		for (int i = 0; i < 100 && chair.objectState != SAB2_Object.ObjectStates.destroyed; i++)
			host.Frames(1);

		Assert.Equal(SAB2_Object.ObjectStates.destroyed, chair.objectState);
		Assert.True(foeHealth.HealthValue < before);
		// A bar starting "0." means the foe is hurt but not down.
		Assert.Matches("mcEnemyBarFill scaleX=0\\.[0-9]", host.Screen());
	}

	[Fact]
	public void PunchesBreakAProp()
	{
		GameHost host = Play.Level1();
		SAB2_Object chair = Prop("Chair_1");
		PunchToPieces(host, chair);
		Assert.False(chair.gfxMdl.active);
		Assert.False(chair.collider.enabled);
	}

	[Fact]
	public void BrokenPropsDropBonusesThePlayerPicksUpByWalkingOverThem()
	{
		GameHost host = Play.Level1();
		HealthManager health = Player.GetComponent<HealthManager>();
		HashSet<Bonus.BonusTypes> picked = new HashSet<Bonus.BonusTypes>();
		// the foes take a quarter of the energy first, so that a medkit has room to give it back
		for (int i = 0; i < 1000 && health.HealthValue > 75; i++)
			host.Frames(1);
		foreach (string name in new[] { "Chair_1", "Barrel_1", "Crate_1", "Wheel_1", "Table_1" })
		{
			SAB2_Object prop = Prop(name);
			// Two bonuses are enough; props already broken are skipped.
			if (picked.Count == 2 || prop.objectState != SAB2_Object.ObjectStates.idle)
				continue;
			PunchToPieces(host, prop);
			// Exactly one object named "Bonus_…" must lie within 0.1 of the prop on the ground, or
			// Single throws.
			GameObject bonus = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
				.Single(go => go.name.StartsWith("Bonus_") && (Flat(go.transform.position) - Flat(prop.transform.position)).magnitude < 0.1f);
			// The type is the part of the name after "Bonus_" (six characters).
			Bonus.BonusTypes type = (Bonus.BonusTypes)Enum.Parse(typeof(Bonus.BonusTypes), bonus.name.Substring(6));

			// the frame the player steps on it, it goes and pays
			Vector3 spot = bonus.transform.position;
			int score = 0;
			float energy = 0;
			// A destroyed bonus tests false, so the loop ends the frame it is picked up.
			for (int i = 0; i < 300 && bonus; i++)
			{
				// Sampled before each frame, so after pickup these hold the values from just
				// before it.
				score = Game.Score;
				energy = health.HealthValue;
				Vector3 d = spot - Flat(Player.transform.position);
				Steer(d, 0.1f);
				host.Frames(1);
				if (bonus)
					Assert.True((Flat(Player.transform.position) - spot).magnitude > 0.5f);
			}
			Steer(Vector3.zero, 0);
			host.Frames(1);
			Assert.False(bonus);
			if (type == Bonus.BonusTypes.Money)
			{
				// Money pays 200 points; any other bonus pays 25 energy.
				Assert.Equal(score + 200, Game.Score);
				Assert.Contains("tfScore: " + Game.Score, host.Screen());
			}
			else
			{
				Assert.Equal(energy + 25, health.HealthValue);
				Assert.Contains("Energy restored!", host.Screen());
			}
			picked.Add(type);
		}
		Assert.Equal(2, picked.Count);
	}

	[Fact]
	public void NpcThrownOrKnockedTowardTheTroughSplashesInAndClimbsOut()
	{
		GameHost host = Play.Level1();
		WaterPost trough = UnityEngine.Object.FindObjectOfType<WaterPost>();
		// The foe nearest the player; C must grab it.
		Character foe = Npcs.ActiveNpcs.OrderBy(n => (n.transform.position - Player.transform.position).magnitude).First();
		host.Wait(0.3f);
		host.Press(KeyCode.C);
		host.Wait(0.6f);
		Assert.True(foe.IsGrabbed);

		// carry it to the trough's near side, face the trough and throw
		WalkTo(host, trough.Center.x, trough.Center.z - 3.3f);
		// The hold north turns the player to face the trough before the throw.
		host.Hold(KeyCode.UpArrow, 0.25f);
		host.Press(KeyCode.C);
		SplashesInAndClimbsOut(host, foe, trough);

		// it comes back at the player from the trough's side: the third punch of the combo knocks it in again
		bool jumped = false;
		for (int i = 0; i < 60 && !jumped; i++)
		{
			host.Press(KeyCode.X);
			for (int j = 0; j < 8 && !jumped; j++)
			{
				host.Frames(1);
				jumped = foe.JumpingInWaterpost;
			}
		}
		SplashesInAndClimbsOut(host, foe, trough);
	}

	// It jumps in with a splash, sits in the water, then climbs out and stands again.
	static void SplashesInAndClimbsOut(GameHost host, Character npc, WaterPost trough)
	{
		BaseAnimations anim = npc.GetComponent<BaseAnimations>();
		bool jumped = false, splashed = false, inWater = false;
		float closest = float.MaxValue;
		// At most 250 frames; ends once the foe has been in the water and stands idle again.
		for (int i = 0; i < 250 && !(inWater && npc.IsIdle); i++)
		{
			host.Frames(1);
			jumped |= npc.JumpingInWaterpost;
			splashed |= trough.splashFx.isPlaying;
			if (anim.IsWaterReturn())
			{
				inWater = true;
				// Only positions during the water-return animation count: the foe must come within
				// 0.5 of the trough's center, and end over 0.8 away.
				closest = Mathf.Min(closest, (Flat(npc.transform.position) - Flat(trough.Center)).magnitude);
			}
		}
		Assert.True(jumped);
		Assert.True(splashed);
		Assert.True(inWater);
		Assert.True(closest < 0.5f);
		Assert.True(npc.IsIdle);
		Assert.True((Flat(npc.transform.position) - Flat(trough.Center)).magnitude > 0.8f);
	}
}
