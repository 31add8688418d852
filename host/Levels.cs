// The level scenes level_1 ... level_7, built as their Unity scenes held them (blank art).
using System;
using UnityEngine;
using DALTETEC.Core;
using static Scenes;

public static class Levels
{
	/// <summary>
	/// The play area's edges on x and z; walls, side entrances, the path grid and the level pieces'
	/// spawn points are all placed from them.
	/// </summary>
	public const float LeftX = -1.5f, RightX = 14f, BottomZ = -11f, TopZ = 3.5f;

	public static void Register()
	{
		foreach (string name in SAB2_Interface.LevelNames)
		{
			// Copied into a local so each lambda captures its own level name.
			string level = name;
			Application.RegisterLevel(level, () => Build(level));
		}
	}

	// The boot scene holds level_1's content too: the start page shows over it.
	public static void Build(string level)
	{
		// The number follows the six-character "level_" prefix: "level_6" gives 6.
		int n = int.Parse(level.Substring(6));
		// Set before any Animation component in this scene is added below.
		Animation.DefaultClipLength = 0.5f;
		Transform scene = Make("Level").transform;

		// Only levels 2 and 3 give the side walls their "_solid" names; elsewhere Marker falls
		// back to the tag as the name.
		Marker("Wall_left", scene, new Vector3(LeftX, 0, -4), n == 3 || n == 2 ? "Wall_left_solid" : null);
		Marker("Wall_right", scene, new Vector3(RightX, 0, -4), n == 3 || n == 2 ? "Wall_right_solid" : null);
		// The top and bottom walls get 20-wide boxes centred on x 6, spanning x -4 to 16, wider
		// than the 15.5 between LeftX and RightX.
		Marker("Wall_top", scene, new Vector3(6, 0, TopZ), "Wall_top_solid", new Vector3(20, 2, 0.5f));
		Marker("Wall_bottom", scene, new Vector3(6, 0, BottomZ), null, new Vector3(20, 2, 0.5f));
		// The three door markers sit 1 apart at z 5.5, beyond the top wall at TopZ 3.5; the door
		// target at z 1.5 is inside the area.
		Marker("EntranceDoorCenter", scene, new Vector3(6, 0, 5.5f));
		Marker("EntranceDoorLeft", scene, new Vector3(5, 0, 5.5f));
		Marker("EntranceDoorRight", scene, new Vector3(7, 0, 5.5f));
		// The side entrances sit 1.3 inside each wall: x -0.2 and 12.7.
		Marker("EntranceLeft", scene, new Vector3(LeftX + 1.3f, 0, -4));
		Marker("EntranceRight", scene, new Vector3(RightX - 1.3f, 0, -4));
		Marker("EntranceDoorTarget", scene, new Vector3(6, 0, 1.5f));
		Make("entranceDoor_target_boss", scene, null, new Vector3(6, 0, 1));
		// Placed at the player's start position (6, 0, -4); the camera built below starts in its
		// slideshow state.
		GameObject slideshow = Make("SlideshowRef", scene, "SlideshowRef", new Vector3(6, 0, -4));
		Add<Animation>(slideshow, a => a.AutoCreateClips = true);
		Make("testSphere1", scene);

		GameObject grid = Make("PathGrid", scene, "PathGrid");
		// The origin lies 2 left of LeftX and 1 below BottomZ, at (-3.5, 0, -12); 40 columns of
		// 0.5 reach x 16.5 and 36 rows reach z 6, past the door markers.
		Add<ObstacleGridComponent>(grid, g => { g.m_origin = new Vector3(LeftX - 2, 0, BottomZ - 1); g.m_numCols = 40; g.m_numRows = 36; g.m_cellSize = 0.5f; });

		// The order matters: the camera is aimed at the player built just before it, and Specials
		// runs last because the jail and saloon pieces find the object tagged "ObjectsManager"
		// made by BuildObjects.
		BuildPools(scene);
		BuildObjects(scene);
		GameObject player = BuildPlayer(scene);
		BuildCamera(scene, player);
		BuildNpcs(scene, n);
		Specials.Build(scene, n);
	}

	static GameObject Marker(string tag, Transform parent, Vector3 pos, string name = null, Vector3? box = null)
	{
		// The object is named after the tag unless a name is given; a box size adds a BoxCollider
		// of that size.
		GameObject go = Make(name ?? tag, parent, tag, pos);
		if (box.HasValue) Add<BoxCollider>(go, c => c.size = box.Value);
		return go;
	}

	// ---------- pools: hats, hair, mustaches ----------
	static void BuildPools(Transform scene)
	{
		GameObject pools = Make("Pools", scene);
		// One hat for the player and for each boss; the other types get pools of 2 to 10.
		Add<HatManager>(pools, h => {
			h.HatPrefabPlayer = Prefab<MeshRenderer>("HatPlayer"); h.NumHatsPlayer = 1;
			h.HatPrefabCowboy = Prefab<MeshRenderer>("HatCowboy"); h.NumHatsCowboy = 10;
			h.HatPrefabBandit = Prefab<MeshRenderer>("HatBandit"); h.NumHatsBandit = 6;
			h.HatPrefabInmate = Prefab<MeshRenderer>("HatInmate"); h.NumHatsInmate = 10;
			h.HatPrefabMexican = Prefab<MeshRenderer>("HatMexican"); h.NumHatsMexican = 8;
			h.HatPrefabBigMexican = Prefab<MeshRenderer>("HatBigMexican"); h.NumHatsBigMexican = 4;
			h.HatPrefabIndian = Prefab<MeshRenderer>("HatIndian"); h.NumHatsIndian = 10;
			h.HatPrefabSudist = Prefab<MeshRenderer>("HatSudist"); h.NumHatsSudist = 8;
			h.HatPrefabNordist = Prefab<MeshRenderer>("HatNordist"); h.NumHatsNordist = 8;
			h.HatPrefabGirl = Prefab<MeshRenderer>("HatGirl"); h.NumHatsGirl = 2;
			h.HatPrefabPianist = Prefab<MeshRenderer>("HatPianist"); h.NumHatsPianist = 1;
			h.HatPrefabBossJailer = Prefab<MeshRenderer>("HatBossJailer"); h.NumHatsBossJailer = 1;
			h.HatPrefabBossIndian = Prefab<MeshRenderer>("HatBossIndian"); h.NumHatsBossIndian = 1;
			h.HatPrefabBossFinal = Prefab<MeshRenderer>("HatBossFinal"); h.NumHatsBossFinal = 1;
		});
		Add<HairManager>(pools, h => { h.HairPrefab = Prefab<MeshRenderer>("Hair"); h.poolDimension = 10; });
		Add<MustacheManager>(pools, m => { m.MustachePrefab = Prefab<MeshRenderer>("Mustache"); m.numMustaches = 10; });
	}

	// ---------- props ----------
	static void BuildObjects(Transform scene)
	{
		GameObject objects = Make("ObjectsManager", scene, "ObjectsManager");
		Add<ObjectsManager>(objects);
		Prop(objects.transform, "Table_1", SAB2_Object.ObjectTypes.table, new Vector3(3, 0, -3), 0.8f);
		Prop(objects.transform, "Bottle_1", SAB2_Object.ObjectTypes.bottle, new Vector3(3, 0.9f, -3), 0.15f);
		Prop(objects.transform, "Chair_1", SAB2_Object.ObjectTypes.chair, new Vector3(7.5f, 0, -2.5f), 0.4f);
		Prop(objects.transform, "Barrel_1", SAB2_Object.ObjectTypes.barrel, new Vector3(10, 0, -2), 0.5f);
		Prop(objects.transform, "Crate_1", SAB2_Object.ObjectTypes.crate, new Vector3(9, 0, -7), 0.5f);
		Prop(objects.transform, "Wheel_1", SAB2_Object.ObjectTypes.wheel, new Vector3(2, 0, -7.5f), 0.5f);
		// the trigger around the trough tells the characters near it; the trough itself is on the layer thrown props crash on
		GameObject waterpost = Make("WaterPost", scene, null, new Vector3(12, 0, 0.5f));
		// The trigger's 3.5 radius reaches well beyond the trough's 1.6 by 0.8 box.
		Add<SphereCollider>(waterpost, c => { c.isTrigger = true; c.radius = 3.5f; });
		GameObject trough = Make("trough", waterpost.transform, null, new Vector3(12, 0, 0.5f));
		trough.layer = LayerMask.NameToLayer("Waterposts");
		Add<BoxCollider>(trough, c => c.size = new Vector3(1.6f, 0.8f, 0.8f));
		// The splash effect sits 0.5 above the trough and is handed to WaterPost as it is added.
		Add<WaterPost>(waterpost, w => w.splashFx = Add<ParticleSystem>(Make("splash", waterpost.transform, null, new Vector3(12, 0.5f, 0.5f))));
	}

	static GameObject Prop(Transform parent, string name, SAB2_Object.ObjectTypes type, Vector3 pos, float size)
	{
		GameObject go = Make(name, parent, null, pos);
		// The graphics child shares the prop's position and is the gfxMdl the SAB2_Object is
		// given.
		GameObject gfx = Make(name + "_gfx", go.transform, null, pos);
		Add<MeshRenderer>(gfx);
		// The collider is a cube of edge twice the size: the table's 0.8 gives 1.6.
		Add<BoxCollider>(go, c => c.size = new Vector3(size * 2, size * 2, size * 2));
		Add<SAB2_Object>(go, o => { o.objectType = type; o.gfxMdl = gfx; });
		Add<Target>(go, t => t.targetType = Target.TargetTypes.Object);
		// Only the bottle is a small grabbable; every other prop type is big.
		Add<GrabbableItem>(go, g => g.grabbableType = type == SAB2_Object.ObjectTypes.bottle ? GrabbableItem.GrabbableTypes.ObjectSmall : GrabbableItem.GrabbableTypes.ObjectBig);
		Add<AudioSource>(go);
		// Each sound slot gets its own blank clip.
		Add<ObjectSounds>(go, s => { s.launch = new AudioClip(); s.crash = new AudioClip(); s.hit = new AudioClip(); s.grabbed = new AudioClip(); });
		return go;
	}

	// ---------- characters ----------
	static GameObject Body(string name, Transform parent, string tag, Character.CharacterClasses cls, Vector3 pos, bool human)
	{
		GameObject go = Make(name, parent, tag, pos);
		Transform t = go.transform;
		// Node reuses path prefixes, so the three Rig paths build one shared skeleton under
		// "player".
		foreach (string bone in Rig) Node(t, bone);
		Node(t, "player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2");
		foreach (string mesh in new[] { "braccio_sx", "braccio_dx", "corpo", "guanto_sx", "guanto_sx01", "risvolto_sx", "risvolto_sx01", "testa_player", "capelli_player", "bandana_player", "bandana_bandit" })
			Add<SkinnedMeshRenderer>(Node(t, "player/" + mesh).gameObject);
		if (tag == "BossJailer")
		{
			// The Jailer gets a second skeleton under "enemy_boss/boss", and his hat anchors to
			// that skeleton's head.
			foreach (string bone in Rig) Node(t, bone.Replace("player/", "enemy_boss/boss/"));
			foreach (string mesh in new[] { "arm_sx", "arm_dx", "body", "head" })
				Add<SkinnedMeshRenderer>(Node(t, "enemy_boss/boss/" + mesh).gameObject);
		}
		if (tag == "Girl") Add<SkinnedMeshRenderer>(Node(t, "girl/girl_mesh").gameObject);
		Transform head = Node(t, tag == "BossJailer" ? Rig[0].Replace("player/", "enemy_boss/boss/") : Rig[0]);
		// Both the held-object and grab anchors use Rig[2], the right hand bone.
		Transform hand = Node(t, Rig[2]);
		// The hand is moved 2 units up in its parent's space.
		hand.localPosition = new Vector3(0, 2f, 0);

		// The centre at half the height makes the capsule span y 0 to 1.8.
		Add<CharacterController>(go, c => { c.radius = 0.35f; c.height = 1.8f; c.center = new Vector3(0, 0.9f, 0); });
		Add<Character>(go, c => { c.characterClass = cls; c.hatAnchorBoneTr = head; c.objectAnchorBoneTr = hand; c.grabAnchorTr = hand; });
		// The Animation goes on the "player" node and creates its clips on demand.
		Add<BaseAnimations>(go, b => b.playerAnimation = Add<Animation>(Node(t, "player").gameObject, a => a.AutoCreateClips = true));
		if (!human) Add<NPC_AI_Behaviour>(go);
		Add<PlayerCombatLogic>(go);
		// The turn-speed curve is flat at 1 across 0 to 1.
		if (human) Add<PlayerInputs>(go, p => p.angularVelocity = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
		Add<PlayerKinematics>(go);
		Add<AudioSource>(go);
		Add<AudioSource>(go);
		Add<PlayerSounds>(go, s => {
			// Every sound array holds one blank clip, and all slots in a chained assignment share
			// it.
			s.grunt = s.fall = s.hit = s.death = s.block = s.swish = s.suffer = s.girlCry = new AudioClip[] { new AudioClip() };
			s.axeHit = s.rage = s.specialHit = s.lancioBottiglia = s.lancioOggetto = s.presaOggetto = s.splash = new AudioClip();
			s.bossSpecial1 = s.bossSpecial2 = s.bossSpecial3 = s.finalBossCharge = new AudioClip();
		});
		Add<HealthManager>(go);
		// Girls' faces are on their own mesh; everyone else uses the player head mesh.
		Add<FacialExpressions_Behaviour>(go, f => { f.node_head = tag == "Girl" ? "girl/girl_mesh" : "player/testa_player"; f.face_normal = Mat("face_normal"); f.face_sad = Mat("face_sad"); f.face_angry = Mat("face_angry"); });
		Add<Target>(go, tg => tg.targetType = Target.TargetTypes.Character);
		Add<GrabbableItem>(go, g => g.grabbableType = human ? GrabbableItem.GrabbableTypes.CharacterPLAYER : GrabbableItem.GrabbableTypes.CharacterNPC);
		Add<NPC_Blink>(go, b => b.gfx = Node(t, "player").gameObject);
		if (human)
		{
			Add<RageController>(go, r => r.rageStarsParticles = Add<ParticleSystem>(Make("rageStars", t, null, pos)));
			Add<PlayerHatManager>(go);
			// The pump manager watches Z and X.
			Add<InputsPumpManager>(go, p => p.checkKeys = new KeyCode[] { KeyCode.Z, KeyCode.X });
		}
		else
		{
			Add<NavigationAgentComponent>(go);
			// Only NPCs get navigation and steering, capped at speed 2.2.
			Add<SteeringAgentComponent>(go, s => s.m_maxSpeed = 2.2f);
		}
		return go;
	}

	static GameObject BuildPlayer(Transform scene)
	{
		return Body("PlayerGO", scene, "Player", Character.CharacterClasses.Player, new Vector3(6, 0, -4), true);
	}

	static void BuildNpcs(Transform scene, int n)
	{
		GameObject mgr = Make("NPCsManager", scene, "NPCsManager");
		Add<NPCsManager>(mgr);
		Add<NPCsWaves>(mgr);
		Add<NPCsSetupper>(mgr);
		Add<MaterialRepository>(mgr, FillMaterials);
		// Ten NPC bodies wait outside the play area, at x -5 to -14 and z -20, below BottomZ.
		for (int i = 0; i < 10; i++)
		{
			GameObject npc = Body("NPC_" + i, mgr.transform, null, Character.CharacterClasses.Cowboy, new Vector3(-5 - i, 0, -20), false);
			// a kidnapper carries the girl held up in front of him (level_6): she is out a step before he reaches the exit
			npc.GetComponent<Character>().grabAnchorTr = Make("grabAnchor", npc.transform, null, npc.transform.position + new Vector3(0, 2, 0.9f)).transform;
		}
		// Level 2 adds the Jailer, 5 the Indian boss, 7 the final boss and 6 two girls, all off
		// the play area like the roster.
		if (n == 2) Body("BossJailer", mgr.transform, "BossJailer", Character.CharacterClasses.BossJailer, new Vector3(-5, 0, -22), false);
		if (n == 5) Body("BossIndian", mgr.transform, "BossIndian", Character.CharacterClasses.BossIndian, new Vector3(-5, 0, -22), false);
		if (n == 7) Body("BossFinal", mgr.transform, "BossFinal", Character.CharacterClasses.BossFinal, new Vector3(-5, 0, -22), false);
		if (n == 6)
			for (int i = 0; i < 2; i++)
				Body("GirllllGO_" + i, mgr.transform, "Girl", Character.CharacterClasses.Girl, new Vector3(-8 - i, 0, -22), false);
	}

	// every public Material field of the repository gets a blank material of its name
	static void FillMaterials(MaterialRepository repo)
	{
		// GetFields without flags returns public fields only; every one of type Material gets a
		// blank material named after the field.
		foreach (var f in typeof(MaterialRepository).GetFields())
			if (f.FieldType == typeof(Material)) f.SetValue(repo, Mat(f.Name));
	}

	// ---------- camera ----------
	static void BuildCamera(Transform scene, GameObject player)
	{
		// The camera starts 7 up and 9 back from the player, at (6, 7, -13), looking at him.
		GameObject cam = Make("MainCamera", scene, "MainCamera", player.transform.position + new Vector3(0, 7, -9));
		cam.transform.LookAt(player.transform.position);
		Add<Camera>(cam);
		Add<Animation>(cam, a => a.AutoCreateClips = true);
		Add<FiniteStateMachine>(cam, f => {
			// Sized to the state count and indexed by the enum's values; any state not listed
			// keeps a null message.
			string[] msgs = new string[Enum.GetValues(typeof(SAB2_CameraManager.CamStates)).Length];
			msgs[(int)SAB2_CameraManager.CamStates.follow] = "OnFollowCamera";
			msgs[(int)SAB2_CameraManager.CamStates.happy] = "OnHappyCamera";
			msgs[(int)SAB2_CameraManager.CamStates.slideshow] = "OnSlideshowCamera";
			msgs[(int)SAB2_CameraManager.CamStates.interpolate] = "OnInterpolateCamera";
			msgs[(int)SAB2_CameraManager.CamStates.finalScene] = "OnFinalSceneCamera";
			f.stateMessages = msgs;
			// The camera starts in slideshow.
			f.startState = (int)SAB2_CameraManager.CamStates.slideshow;
		});
		Add<SAB2_CameraManager>(cam);
		Add<SAB2_CameraStates>(cam);
		Add<CameraShakeManager>(cam);
		Add<SAB2_SoundsManager>(cam);
		Add<CameraInterpolator>(cam);
		Add<InterpolateState>(cam);
		Add<FollowCameraState>(cam);
		Add<FinalSceneCameraState>(cam);
	}
}
