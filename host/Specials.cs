// Each level's own pieces (jail door, saloon props, the cannon, the shaman's cloud, the girls' exits, the rain),
// built as their Unity scenes held them (blank art). Level 1 and level 7 have none beyond the common scene and their roster.
using System.Collections.Generic;
using UnityEngine;
using static Scenes;

public static class Specials
{
	public static void Build(Transform scene, int level)
	{
		switch (level)
		{
			case 2: BuildJail(); break;
			case 3: BuildSaloon(scene); break;
			case 4: BuildTrain(scene); break;
			case 5: BuildCanyon(scene); break;
			case 6: BuildRanch(scene); break;
		}
	}

	static Animation Animated(GameObject go, params AnimationClip[] clips)
	{
		Animation a = Add<Animation>(go);
		foreach (AnimationClip c in clips) a.AddClip(c, c.name);
		// The first clip is the default; with no clips this throws IndexOutOfRangeException.
		a.clip = clips[0];
		return a;
	}

	static Transform Pose(string name, Transform scene, Vector3 pos, Vector3 lookAt)
	{
		Transform t = Make(name, scene, null, pos).transform;
		t.LookAt(lookAt);
		return t;
	}

	// ---------- level_2, the jail: the cell block's door on the Jailer's way in ----------
	// Its hinges and handles rattle now and then (DoorShakeTimer) until the Jailer slams it open; the crash sound is its parent's.
	static void BuildJail()
	{
		// Needs the ObjectsManager already built by Levels.BuildObjects.
		Transform objects = GameObject.FindGameObjectWithTag("ObjectsManager").transform;
		GameObject frame = Make("JailDoorFrame", objects, null, new Vector3(6.9f, 0, 3.5f));
		Add<ObjectSounds>(frame, s => s.crash = new AudioClip());
		Add<DoorShakeTimer>(frame, d => { d.shake_min_DeltaTime = 3; d.shake_max_DeltaTime = 8; });

		GameObject door = Make("JailDoor", frame.transform, null, new Vector3(6.9f, 0, 3.5f));
		// The two leaves sit half a metre either side of the frame at x 6.9, a metre apart.
		GameObject left = Make("jaildoor_left", door.transform, null, new Vector3(6.4f, 0, 3.5f));
		GameObject right = Make("jaildoor_right", door.transform, null, new Vector3(7.4f, 0, 3.5f));
		Add<MeshRenderer>(left);
		Add<MeshRenderer>(right);
		AnimationClip shakeLeft = new AnimationClip("jaildoor_shake_left", 0.6f, WrapMode.Once);
		AnimationClip shakeRight = new AnimationClip("jaildoor_shake_right", 0.6f, WrapMode.Once);
		// Shakes play once; slams clamp on their last frame, so the door stays open.
		AnimationClip slamLeft = new AnimationClip("jaildoor_slam_left", 0.8f, WrapMode.ClampForever);
		AnimationClip slamRight = new AnimationClip("jaildoor_slam_right", 0.8f, WrapMode.ClampForever);
		Animated(left, shakeLeft, slamLeft);
		Animated(right, shakeRight, slamRight);
		Add<JailDoor_Behaviour>(door, j => {
			j.leftDoor = left; j.rightDoor = right;
			j.shake_left = shakeLeft; j.shake_right = shakeRight;
			j.slam_left = slamLeft; j.slam_right = slamRight;
		});
	}

	// ---------- level_3, the saloon: the piano, lamps, flying bottles, the swing doors, the camera on the pianist's KO ----------
	// The pianist himself is the first of the roster (NPCsWaves), placed by the piano.
	static void BuildSaloon(Transform scene)
	{
		GameObject piano = Make("piano", scene, null, new Vector3(-1.1f, 0, 0.2f));
		Add<MeshRenderer>(piano);
		Add<BoxCollider>(piano, c => c.size = new Vector3(1.5f, 1.3f, 0.7f));
		// Aims at a point 1 up and 0.7 in front of the piano's box, which spans z -0.15 to 0.55.
		Pose("PianistDeadCameraTr", scene, new Vector3(1.5f, 2.2f, -4.5f), new Vector3(-1.1f, 1, -0.85f));

		foreach (Vector3 pos in new[] { new Vector3(3, 3.2f, -3), new Vector3(9, 3.2f, -3), new Vector3(6, 3.2f, -7.5f) })
		{
			// The lamps hang under the ObjectsManager, found by its tag like the jail door's
			// frame.
			GameObject lamp = Make("Lamp", GameObject.FindGameObjectWithTag("ObjectsManager").transform, null, pos);
			GameObject part = Make("lampada", lamp.transform, null, pos);
			Add<MeshRenderer>(part);
			Animated(part, new AnimationClip("uplamp_01", 1.5f, WrapMode.Once), new AnimationClip("uplamp_02", 2.5f, WrapMode.Once));
			Add<Lamp_Behaviour>(lamp, l => { l.animatedPart = part; l.heavySwingRadius = 1.5f; l.lightSwingRadius = 3.5f; });
		}

		GameObject bottles = Make("FlyingBottles", scene);
		Add<FlyingBottlesManager>(bottles, f => {
			f.BottlePrefab = Prefab<MeshRenderer>("FlyingBottle");
			f.numBottles = 4;
			f.BottleMaterials = new List<Material> { Mat("bottle_green"), Mat("bottle_brown"), Mat("bottle_clear") };
			f.throw_min_DeltaTime = 4; f.throw_max_DeltaTime = 9; f.noBottleDelayTime = 2;
			f.levelWidthDivisions = 3;
			// The spawn points sit half a metre inside the side walls (x -1 and 13.5), 2 above the
			// bottom wall (z -9) and 1 below the top wall (z 2.5), at 2.5 up.
			f.spawn_Bottle_DL = new Vector3(Levels.LeftX + 0.5f, 2.5f, Levels.BottomZ + 2);
			f.spawn_Bottle_DR = new Vector3(Levels.RightX - 0.5f, 2.5f, Levels.BottomZ + 2);
			f.spawn_Bottle_UL = new Vector3(Levels.LeftX + 0.5f, 2.5f, Levels.TopZ - 1);
			f.spawn_Bottle_UR = new Vector3(Levels.RightX - 0.5f, 2.5f, Levels.TopZ - 1);
			f.throwDirectionNoiseFactor = 2;
		});

		// the swing doors of the entrance: whoever walks through the trigger in front of them opens them
		GameObject door = Make("SaloonDoor", scene, null, new Vector3(6, 0, Levels.TopZ));
		// Box offsets are local and nothing above the door is rotated, so the trigger spans x 4.5
		// to 7.5, z 3.25 to 5.25 and 2 up, on the entrance side of the top wall.
		Add<BoxCollider>(door, c => { c.isTrigger = true; c.center = new Vector3(0, 1, 0.75f); c.size = new Vector3(3, 2, 2); });
		GameObject left = Make("saloondoor_left", door.transform, null, new Vector3(5.5f, 0, Levels.TopZ));
		GameObject right = Make("saloondoor_right", door.transform, null, new Vector3(6.5f, 0, Levels.TopZ));
		Add<MeshRenderer>(left);
		Add<MeshRenderer>(right);
		Animated(left, new AnimationClip("saloondoor_open_left", 1.2f, WrapMode.Once));
		Animated(right, new AnimationClip("saloondoor_open_right", 1.2f, WrapMode.Once));
		Animated(door, new AnimationClip("saloondoor_open", 1.2f, WrapMode.Once));
		Add<Door_Behaviour>(door, d => { d.leftDoor = left; d.rightDoor = right; });
		Add<Door_Trigger>(door);
	}

	// ---------- level_4, the train: the cannon firing at the player, and the little cannons' bursts beside the track ----------
	static void BuildTrain(Transform scene)
	{
		GameObject cannon = Make("Cannon", scene);
		Add<CannonShotManager>(cannon, m => {
			m.spotPrefab = Prefab("CannonSpot", go => {
				Add<MeshRenderer>(go);
				Add<CannonSpot_Behaviour>(go, s => { s.actionTime = 3; s.cannonSpotDelay = 1; s.spot_min_radius = 0.3f; s.spot_max_radius = 1.5f; });
			});
			m.spotPoolDimension = 3;
			m.ballPrefab = Prefab("CannonBall", go => { Add<MeshRenderer>(go); Add<CannonBall_Behaviour>(go); });
			m.ballPoolDimension = 3;
			m.shot_min_DeltaTime = 3; m.shot_max_DeltaTime = 5;
			// The shots start at x 15, a metre past the right wall.
			m.shotStartPosition = new Vector3(15, 0, -2);
			m.targetRadius = 1.5f;
		});

		GameObject explosions = Make("TimedExplosions", scene);
		Add<TimedExplosionsManager>(explosions, m => {
			m.explosionPrefab = Prefab("fx_cannon_explosion", go => Add<ParticleSystem>(go, p => p.duration = 1.5f));
			m.explosionPoolDimension = 3;
			// The bursts go off 2 outside each side wall, at x -3.5 and 16.
			m.explosionSpawnPoints = new List<Transform> {
				Make("explosionSpawn_left", explosions.transform, null, new Vector3(Levels.LeftX - 2, 1, 1)).transform,
				Make("explosionSpawn_right", explosions.transform, null, new Vector3(Levels.RightX + 2, 1, 1)).transform,
			};
			m.firstShot_min_Delay = 3; m.firstShot_max_Delay = 6;
			m.explosion_min_DeltaTime = 4; m.explosion_max_DeltaTime = 8;
			m.noExplosionsDelayTime = 1;
		});
	}

	// ---------- level_5, the canyon: the Shaman's cloud (hidden until his dance calls it) ----------
	static void BuildCanyon(Transform scene)
	{
		// Centred 3 up over the middle of the level, (6, -4), where the player starts.
		GameObject cloud = Make("ShamanCloud", scene, "ShamanCloud", new Vector3(6, 3, -4));
		Add<MeshRenderer>(Make("cloud_mesh", cloud.transform, null, new Vector3(6, 3, -4)));
		Add<ShamanCloud>(cloud);
	}

	// ---------- level_6, the ranch: the girls' exits and the cameras on them, the rain with its porch and barn ----------
	static void BuildRanch(Transform scene)
	{
		// the exits in the back wall: a kidnapper stops at the wall (z 2.3) with the girl held beyond z 2.8 (she is out),
		// near enough the exit (his grab range, 1.3) to vanish with her
		Add<Target>(Make("GirlEscapeLeft", scene, "GirlEscapeLeft", new Vector3(0.5f, 0, Levels.TopZ)));
		Add<Target>(Make("GirlEscapeRight", scene, "GirlEscapeRight", new Vector3(12, 0, Levels.TopZ)));
		// Each camera looks from 3 up at z -3 towards its exit, at a point 0.5 above the ground.
		Pose("GirlsDeadLeftCameraTr", scene, new Vector3(3, 3, -3), new Vector3(0, 0.5f, 3.5f));
		Pose("GirlsDeadRightCameraTr", scene, new Vector3(9, 3, -3), new Vector3(12, 0.5f, 3.5f));

		GameObject rain = Make("Rain", scene, null, new Vector3(6, 6, -4));
		Add<ParticleSystem>(rain, p => p.loop = true);

		// the porch roof: under it the rain stops
		GameObject porch = Make("PorchRoof", scene, null, new Vector3(10, 1.5f, -4));
		// A box of 3 by 3 by 4 around (10, 1.5, -4) covers x 8.5 to 11.5, the ground to 3 up, and
		// z -6 to -2.
		Add<BoxCollider>(porch, c => { c.isTrigger = true; c.size = new Vector3(3, 3, 4); });
		Add<RainCollider>(porch);

		// the barn: walking in through one door stops the rain, out through the other starts it again
		GameObject barn = Make("Barn", scene, null, new Vector3(3.5f, 0, -4));
		GameObject entering = Make("barn_door_in", barn.transform, null, new Vector3(4.5f, 1, -4));
		// The way in is at x 4.5 and the way out at x 2.5, 2 apart across the barn at 3.5.
		GameObject exit = Make("barn_door_out", barn.transform, null, new Vector3(2.5f, 1, -4));
		foreach (GameObject d in new[] { entering, exit })
		{
			// Each door is a slab 0.5 thick across z -6 to -2, so walking through the barn along x
			// crosses both.
			Add<BoxCollider>(d, c => { c.isTrigger = true; c.size = new Vector3(0.5f, 2, 4); });
			Add<RainIndoorTrigger>(d);
		}
		Add<RainIndoorController>(barn, r => { r.enteringCollider = entering; r.exitCollider = exit; r.rainObject = rain; });
	}
}
