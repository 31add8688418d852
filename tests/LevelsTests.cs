/*
 * Levels 2 to 7 are reached through AtLevel and played with held keys, steering and frame steps on
 * a GameHost, checking bosses, props, screen text and the camera. Until and Chase are the base
 * loops: Until steps frames while a condition fails, and Chase moves the player to a foe and hits
 * it. Brawl, LetKidnappersCarryOut and WalkTo are built on these two. Keys set with Input.SetKey
 * stay down across helper calls, so every step that holds Z also releases it. Chase and WalkTo end
 * by steering to zero, so the player stops before the next step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Play;

// Levels 2 to 7 and their specials, each reached as a player does: saved progress, then Continue.
public class LevelsTests
{

	// Runs frames until done() holds (at most the given seconds); tells whether it did.
	static bool Until(GameHost host, float seconds, Func<bool> done)
	{
		// The check runs before each frame, so a condition that already holds runs no frame. The
		// loop runs the ceiling of seconds / Step frames (a ratio of 2.5 gives 3) and checks once
		// more after the last one.
		for (int i = 0; i < seconds / GameHost.Step; i++)
		{
			if (done()) return true;
			host.Frames(1);
		}
		return done();
	}

	// Runs at the foe until within reach, then hits it (hit(): a punch, or the special move), until done() holds.
	static bool Chase(GameHost host, float seconds, Func<Character> foe, Action hit, Func<bool> done)
	{
		// The deadline is read from Time.time. foe() is asked again on each pass, so the chase
		// turns to another foe when the first one falls or another comes nearer.
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
		{
			Character target = foe();
			// d is flattened to the ground plane. With no foe it is zero, which stops the player,
			// and the null check then steps frames instead of hitting.
			Vector3 d = target == null ? Vector3.zero : target.transform.position - Player.transform.position;
			d.y = 0;
			Steer(d.magnitude > 1.2f ? d : Vector3.zero, 0.3f);
			if (target == null || d.magnitude > 1.2f)
				host.Frames(5);
			else
				hit();
		}
		Steer(Vector3.zero, 0.3f);
		host.Frames(1);
		return done();
	}

	// Fights the nearest foes with the special move (the rage cheat, Keypad8, fills the bar) until done() holds.
	static void Brawl(GameHost host, float seconds, Func<bool> done)
	{
		// Dead, pianist, girl and entering NPCs are left out. With no foe left, FirstOrDefault
		// gives null, and Chase only steps frames.
		Func<Character> nearest = () => Npcs.ActiveNpcs.Where(n => !n.IsDead && !n.IsPianist && !n.IsGirl && !n.IsEntrance)
			.OrderBy(n => (n.transform.position - Player.transform.position).magnitude).FirstOrDefault();
		Assert.True(Chase(host, seconds, nearest, () => { host.Press(KeyCode.Keypad8); host.Press(KeyCode.Space); host.Wait(0.5f); }, done));
	}

	static Character Boss(string tag)
	{
		return Npcs.ActiveNpcs.FirstOrDefault(n => n.tag == tag);
	}

	static int Foes(GameHost host)
	{
		// The pattern follows the Stage.Dump layout: \s+ spans the line break and indentation
		// between mcFoes, its label and the tfScore field, and the count may be negative. With no
		// match the group is empty and int.Parse throws.
		return int.Parse(Regex.Match(host.Screen(), "mcFoes\\s+tfScoreLabel: Foes\\s+tfScore: (-?\\d+)").Groups[1].Value);
	}

	// The boss's attacks seen over the given seconds, in order, while the player blocks.
	static List<MovelistManager.MoveTypes> BossAttacks(GameHost host, Character boss, float seconds)
	{
		Input.SetKey(KeyCode.Z, true);
		// Frames with no attack are dropped before repeats are merged. So one attack held over
		// many frames counts once, and two of the same attack separated only by idle frames also
		// merge: Chain, Chain, none, Tornado, Chain gives Chain, Tornado, Chain.
		List<MovelistManager.MoveTypes> moves = Watch(host, (int)(seconds / GameHost.Step), () => boss.IsAttacking ? boss.CurrentMovement.moveData.moveType : MovelistManager.MoveTypes.none)
			.Where(m => m != MovelistManager.MoveTypes.none).ToList();
		Input.SetKey(KeyCode.Z, false);
		return moves.Where((m, i) => i == 0 || moves[i - 1] != m).ToList();
	}

	// Knocked down, getting up from it, held or dead: what a blast leaves of a character.
	static bool Down(Character c)
	{
		return c.IsHeavyHit || c.IsHeavyHitReturn || c.IsGrabbed || c.IsDead;
	}

	static void WalkTo(GameHost host, float x)
	{
		// sign points toward x. The wait ends once the player reaches or passes x: going from 2 to
		// 9 it ends when the player's x is at least 9.
		float sign = Mathf.Sign(x - Player.transform.position.x);
		Steer(new Vector3(sign, 0, 0), 0.3f);
		Assert.True(Until(host, 5, () => (Player.transform.position.x - x) * sign >= 0));
		Steer(Vector3.zero, 0.3f);
		host.Frames(1);
	}

	static void AssertCameraAt(string marker)
	{
		Assert.Equal(GameObject.Find(marker).transform.position, GameObject.FindGameObjectWithTag("MainCamera").transform.position);
	}

	// ---------- level_2, the jail ----------

	[Fact]
	public void JailDoorRattlesThenTheJailerSlamsItOpenAtSevenKillsAndFightsWithChainAndTornado()
	{
		GameHost host = AtLevel(2);
		Animation door = GameObject.Find("jaildoor_left").animation;
		Assert.Contains(true, Watch(host, 500, () => door.IsPlaying("jaildoor_shake_left")));
		Assert.Null(Boss("BossJailer"));
		Assert.Equal(17, Foes(host));

		// Brawl stops as soon as the jailer appears. By then at least 7 of the 17 foes must be
		// gone and the door must be slamming, and two frames later the shake timer is off.
		Brawl(host, 90, () => Boss("BossJailer") != null);
		Character jailer = Boss("BossJailer");
		Assert.True(Foes(host) <= 17 - 7);
		Assert.True(door.IsPlaying("jaildoor_slam_left"));
		host.Frames(2);
		Assert.False(UnityEngine.Object.FindObjectOfType<DoorShakeTimer>().enabled);

		List<MovelistManager.MoveTypes> attacks = BossAttacks(host, jailer, 15);
		Assert.Contains(MovelistManager.MoveTypes.BossChainAttack, attacks);
		Assert.Contains(MovelistManager.MoveTypes.BossTornadoAttack, attacks);
		// The first tornado must not be the last attack seen, so the jailer keeps attacking after
		// it.
		Assert.True(attacks.IndexOf(MovelistManager.MoveTypes.BossTornadoAttack) < attacks.Count - 1);
	}

	// ---------- level_3, the saloon ----------

	[Fact]
	public void NpcsBeatThePianistHisBarDropsAndHisKnockOutFailsTheLevel()
	{
		GameHost host = AtLevel(3);
		// The player blocks instead of fighting, so the pianist's damage and knock-out must come
		// from NPCs, and at least one NPC must target his Target.
		Character pianist = Npcs.ActiveNpcs.Single(n => n.IsPianist);
		Assert.Contains("tfPianoEnergy: Pianist", host.Screen());
		Input.SetKey(KeyCode.Z, true);
		Assert.True(Until(host, 15, () => pianist.GetComponent<HealthManager>().HealthValue < 100));
		Assert.Contains(Npcs.ActiveNpcs, n => n.NPC_AI_Behaviour.CurrentTarget == pianist.GetComponent<Target>());
		Assert.Matches("mcPianoEnergy\\s+tfPianoEnergy: Pianist\\s+mcOrangeBar scaleX=0\\.[0-9]", host.Screen());

		Assert.True(Until(host, 40, () => pianist.IsDead));
		Input.SetKey(KeyCode.Z, false);
		Assert.True(Player.GetComponent<HealthManager>().HealthValue > 0);
		host.Wait(1);
		AssertCameraAt("PianistDeadCameraTr");
		host.Wait(4);
		Assert.Contains("tfTryAgainLabel: The pianist is KO!", host.Screen());
	}

	[Fact]
	public void CharactersLandingNearALampSwingIt()
	{
		GameHost host = AtLevel(3);
		Lamp_Behaviour[] lamps = UnityEngine.Object.FindObjectsOfType<Lamp_Behaviour>();
		// No lamp swings at first, and Brawl fails the test unless one starts within 30 s.
		Assert.DoesNotContain(lamps, l => l.animatedPart.animation.isPlaying);
		Brawl(host, 30, () => lamps.Any(l => l.animatedPart.animation.isPlaying));
	}

	[Fact]
	public void BottlesFlyAcrossTheSaloonAndShatterOnAWall()
	{
		GameHost host = AtLevel(3);
		ObjectsManager.WallData walls = Play.Find<ObjectsManager>("ObjectsManager").WallDatas;
		FlyingBottle bottle = null;
		// The assignment inside the lambda keeps the first active bottle found. Its last active
		// position is kept until it goes inactive, and that position must be over 3 units from the
		// start and at or past the left, right or top wall.
		Assert.True(Until(host, 15, () => (bottle = UnityEngine.Object.FindObjectsOfType<FlyingBottle>().FirstOrDefault(b => b.gameObject.active)) != null));
		Vector3 from = bottle.transform.position;
		Vector3 last = from;
		Assert.True(Until(host, 5, () => { if (bottle.gameObject.active) last = bottle.transform.position; return !bottle.gameObject.active; }));
		Assert.True((last - from).magnitude > 3);
		Assert.True(last.x <= walls.leftX || last.x >= walls.rightX || last.z >= walls.topZ);
	}

	[Fact]
	public void SwingDoorsOpenForTheNpcWalkingIn()
	{
		GameHost host = AtLevel(3);
		GameObject door = GameObject.Find("SaloonDoor");
		Assert.False(door.animation.isPlaying);
		Brawl(host, 30, () => Npcs.ActiveNpcs.Any(n => n.IsEntrance));
		Assert.True(Until(host, 3, () => door.animation.isPlaying));
		Assert.True(GameObject.Find("saloondoor_left").animation.isPlaying);
		Assert.True(GameObject.Find("saloondoor_right").animation.isPlaying);
	}

	// ---------- level_4, the train ----------

	[Fact]
	public void NordistsAndSudistsTargetEachOther()
	{
		GameHost host = AtLevel(4);
		// targets tells whether any NPC of class who aims at a character of class whom, skipping
		// targets without a CharacterRef. Each direction gets its own 10 s, the second starting
		// once the first holds.
		Func<Character.CharacterClasses, Character.CharacterClasses, bool> targets = (who, whom) => Npcs.ActiveNpcs.Any(n =>
			n.characterClass == who && n.NPC_AI_Behaviour.CurrentTarget != null && n.NPC_AI_Behaviour.CurrentTarget.CharacterRef != null
			&& n.NPC_AI_Behaviour.CurrentTarget.CharacterRef.characterClass == whom);
		Assert.True(Until(host, 10, () => targets(Character.CharacterClasses.Nordist, Character.CharacterClasses.Sudist)));
		Assert.True(Until(host, 10, () => targets(Character.CharacterClasses.Sudist, Character.CharacterClasses.Nordist)));
	}

	[Fact]
	public void CannonSpotShowsAfterItsDelayShrinksAsTheBallFallsAndTheBlastKnocksCharactersDown()
	{
		GameHost host = AtLevel(4);
		CannonSpot_Behaviour spot = null;
		// The first active spot is kept. Its renderer must be off and then come on within 1.2 s,
		// when Single demands exactly one active cannon ball.
		Assert.True(Until(host, 10, () => (spot = UnityEngine.Object.FindObjectsOfType<CannonSpot_Behaviour>().FirstOrDefault(s => s.gameObject.active)) != null));
		Assert.False(spot.renderer.enabled);
		Assert.True(Until(host, 1.2f, () => spot.renderer.enabled));
		CannonBall_Behaviour ball = UnityEngine.Object.FindObjectsOfType<CannonBall_Behaviour>().Single(b => b.gameObject.active);
		float scale = spot.transform.localScale.x;
		host.Wait(0.5f);
		Assert.True(ball.transform.position.y > 0.5f);
		Assert.True(spot.transform.localScale.x < scale);

		Vector3 blast = spot.transform.position;
		// The spot's last active position marks the blast. One frame after the spot goes inactive,
		// everyone within 2.3 units, the player included, must be down, and at least one must be
		// heavily hit.
		Assert.True(Until(host, 3, () => { if (spot.gameObject.active) blast = spot.transform.position; return !spot.gameObject.active; }));
		host.Frames(1);
		List<Character> near = Npcs.ActiveNpcs.Concat(new[] { Player }).Where(c => (c.transform.position - blast).magnitude < 2.3f).ToList();
		Assert.NotEmpty(near);
		Assert.Contains(near, c => c.IsHeavyHit);
		Assert.All(near, c => Assert.True(Down(c)));
		Assert.False(ball.gameObject.active);
	}

	// ---------- level_5, the canyon ----------

	[Fact]
	public void ShamanDancesUpHisCloudWhichStrikesTheCharactersBeneathIt()
	{
		GameHost host = AtLevel(5);
		Renderer cloud = GameObject.FindGameObjectWithTag("ShamanCloud").GetComponentInChildren<Renderer>();
		Assert.False(cloud.enabled);
		Brawl(host, 90, () => Boss("BossIndian") != null);
		Character shaman = Boss("BossIndian");
		// hit() only steps frames, so the player walks up to the shaman without striking him until
		// the cloud shows, and he must be dancing at that moment.
		Assert.True(Chase(host, 20, () => shaman, () => host.Frames(5), () => cloud.enabled));
		Assert.Equal(MovelistManager.MoveTypes.BossDanceAttack, shaman.CurrentMovement.moveData.moveType);
		Vector3 at = cloud.transform.position;
		List<Character> beneath = null;
		// The player is steered under the cloud. beneath keeps the characters within 1.5 units of
		// it, without the shaman, from the last frame it showed, and the loop ends when it hides.
		Assert.True(Until(host, 1.5f, () => {
			Vector3 d = at - Player.transform.position;
			d.y = 0;
			Steer(d, 0.3f);
			if (cloud.enabled)
				beneath = Npcs.ActiveNpcs.Concat(new[] { Player }).Where(c => c != shaman && (c.transform.position - at).magnitude < 1.5f).ToList();
			return !cloud.enabled;
		}));
		Steer(Vector3.zero, 0.3f);
		host.Frames(1);
		Assert.Contains(Player, beneath);
		Assert.Contains(beneath, c => c.IsHeavyHit);
		Assert.All(beneath, c => Assert.True(Down(c)));
		Assert.False(shaman.IsHeavyHit);
	}

	// ---------- level_6, the ranch ----------

	// Lets the kidnappers work (the player blocks), bringing in more of them by beating the others, until n girls are out.
	static void LetKidnappersCarryOut(GameHost host, int n, Action look)
	{
		// NPCs holding a girl are not foes, so the player never strikes a kidnapper and frees her.
		Func<Character> foe = () => Npcs.ActiveNpcs.Where(c => !c.IsDead && !c.IsGirl && !c.IsEntrance && !c.IsGrabbingAGirl)
			.OrderBy(c => (c.transform.position - Player.transform.position).magnitude).FirstOrDefault();
		Func<bool> carrying = () => Npcs.ActiveNpcs.Any(c => c.IsGrabbingAGirl);
		float end = Time.time + 120;
		while (Npcs.GirlsOut < n && Time.time < end)
		{
			// block while a kidnapper is at work (or for the first 10 s), then beat a foe so the waves send more
			Input.SetKey(KeyCode.Z, true);
			// Time.time > end - 110 means more than 10 s have passed since the helper began.
			// look() runs on every check, so a message shown for only a few frames is still
			// caught.
			Until(host, 20, () => { look(); return Npcs.GirlsOut >= n || !carrying() && Time.time > end - 110; });
			Input.SetKey(KeyCode.Z, false);
			host.Frames(1);
			if (Npcs.GirlsOut < n)
				Chase(host, 10, foe, () => { host.Press(KeyCode.Keypad8); host.Press(KeyCode.Space); host.Wait(0.5f); }, () => carrying() || Npcs.GirlsOut >= n);
		}
		Assert.Equal(n, Npcs.GirlsOut);
	}

	[Fact]
	public void KidnappersCarryTheGirlsOutTheFirstShowsAFlyerTheSecondFailsTheLevel()
	{
		GameHost host = AtLevel(6);
		bool danger = false;
		// danger only turns true, so the warning needs to show just once while the first girl is
		// carried.
		LetKidnappersCarryOut(host, 1, () => danger |= host.Screen().Contains("A girl is in danger!"));
		Assert.True(danger);
		Assert.True(Until(host, 2, () => host.Screen().Contains("A girl was carried off!")));
		LetKidnappersCarryOut(host, 2, () => { });
		host.Wait(1);
		AssertCameraAt(Npcs.girlsExitLeft ? "GirlsDeadLeftCameraTr" : "GirlsDeadRightCameraTr");
		host.Wait(4);
		Assert.Contains("tfTryAgainLabel: Both girls were carried off!", host.Screen());
	}

	[Fact]
	public void HittingTheKidnapperFreesTheGirlAndSheWalksBack()
	{
		GameHost host = AtLevel(6);
		Character kidnapper = null;
		Assert.True(Until(host, 10, () => (kidnapper = Npcs.ActiveNpcs.FirstOrDefault(n => n.IsGrabbingAGirl)) != null));
		// Punching the kidnapper must free the girl he holds through grabbedRef before she is
		// carried out.
		Character girl = kidnapper.grabbedRef.GetComponent<Character>();
		Assert.True(Chase(host, 10, () => kidnapper, () => host.Press(KeyCode.X), () => !girl.IsGrabbed));
		Assert.False(girl.IsGrabbed);
		Assert.False(girl.girlIsOut);
		// she gets up first, where she fell
		Assert.True(girl.IsHeavyHit);
		Vector3 fell = girl.transform.position;
		// Each of the 50 samples must show her up again or still on the spot where she fell, so
		// she does not slide while down.
		Assert.DoesNotContain(false, Watch(host, 50, () => !girl.IsHeavyHit || girl.transform.position == fell));
		Assert.False(girl.IsHeavyHit);
		float away = (girl.transform.position - girl.startPosition).magnitude;
		host.Wait(2);
		Assert.True((girl.transform.position - girl.startPosition).magnitude < away);
	}

	[Fact]
	public void RainStopsUnderThePorchRoofAndInsideTheBarn()
	{
		GameHost host = AtLevel(6);
		ParticleSystem rain = GameObject.Find("Rain").GetComponent<ParticleSystem>();
		Assert.True(rain.isPlaying);
		// Each WalkTo starts where the last one ended, so the marks are crossed in order: rain
		// stops at 9, starts at 7.5, stops at 4.5 and starts at 2.
		WalkTo(host, 9);
		Assert.False(rain.isPlaying);
		WalkTo(host, 7.5f);
		Assert.True(rain.isPlaying);
		WalkTo(host, 4.5f);
		Assert.False(rain.isPlaying);
		WalkTo(host, 2);
		Assert.True(rain.isPlaying);
	}

	// ---------- level_7, the far west ----------

	[Fact]
	public void FinalBossEntersAtElevenKillsAndFightsWithSlamAndRam()
	{
		GameHost host = AtLevel(7);
		Assert.Equal(23, Foes(host));
		Brawl(host, 90, () => Boss("BossFinal") != null);
		Assert.True(Foes(host) <= 23 - 11);
		// his voice lines outlast the gaps between his attacks: an attack with all his voices busy goes unvoiced
		PlayerSounds voice = Boss("BossFinal").GetComponent<PlayerSounds>();
		voice.bossSpecial1 = voice.bossSpecial2 = voice.bossSpecial3 = voice.finalBossCharge = new AudioClip("long", 30);
		List<MovelistManager.MoveTypes> attacks = null;
		// The 25 s of blocking must raise no exception, and the ram must be followed by another
		// attack.
		Assert.Empty(Exceptions(() => attacks = BossAttacks(host, Boss("BossFinal"), 25)));
		Assert.Contains(MovelistManager.MoveTypes.BossSlamAttack, attacks);
		Assert.Contains(MovelistManager.MoveTypes.BossRamAttack, attacks);
		Assert.True(attacks.IndexOf(MovelistManager.MoveTypes.BossRamAttack) < attacks.Count - 1);
	}
}
