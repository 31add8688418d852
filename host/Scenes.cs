// Unity's part only. Builds the boot scene and the level scenes (objects, tags, child nodes and the
// inspector values the game's scripts look up; blank art), as the Unity editor's scenes did.
using System;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;

public static class Scenes
{
	/// <summary>
	/// Bone paths for the head, left hand and right hand; Levels uses index 0 for hats and 2 for
	/// held objects.
	/// </summary>
	public static readonly string[] Rig = {
		"player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Head",
		"player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand",
		"player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand",
	};

	// ---------- helpers ----------
	public static GameObject Make(string name, Transform parent = null, string tag = null, Vector3? pos = null)
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		// The parent is set first, so the position given is in world space.
		if (pos.HasValue) go.transform.position = pos.Value;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T c = go.AddComponent<T>();
		// Setup runs before Add returns the component, so Add can be nested inside another setup
		// as a value.
		if (setup != null) setup(c);
		return c;
	}

	// Creates (or finds) the child at a "a/b/c" path.
	public static Transform Node(Transform root, string path)
	{
		// Each path segment is looked up on the current node and created if missing, so the same
		// path always returns the same node.
		Transform t = root;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.FindChild(part);
			if (next == null)
			{
				next = Make(part, t).transform;
				// A new node sits at its parent's position.
				next.localPosition = Vector3.zero;
			}
			t = next;
		}
		return t;
	}

	public static Material Mat(string name) { Material m = new Material(); m.name = name; return m; }

	// A prefab: switched off, only instantiated.
	public static GameObject Prefab(string name, Action<GameObject> setup, Transform parent = null)
	{
		GameObject go = Make(name, parent);
		// Setup runs while the object is still active; only then is the whole hierarchy switched
		// off.
		setup(go);
		go.SetActiveRecursively(false);
		return go;
	}

	// The blank art's prefabs: one renderer or one particle system on the root.
	public static GameObject Prefab<T>(string name, Transform parent = null) where T : Component
	{
		// Adds a T to the root; callers read the component back with GetComponent, as the hit
		// effects do.
		return Prefab(name, go => Add<T>(go), parent);
	}

	// ---------- boot scene ----------
	public static void BuildBoot()
	{
		// The root everything in the boot scene hangs from; bonuses are parented to
		// LevelRoot.Instance.
		GameObject root = Make("LevelRoot");
		Add<LevelRoot>(root);

		GameObject ui = Make("UICamera");
		// This overlay camera owns the stage GameHost clicks and dumps.
		Add<pumpkin.display.MovieClipOverlayCameraBehaviour>(ui);
		ui.transform.parent = root.transform;

		GameObject managers = Make("GameManagers", root.transform, "GameManagers");
		Add<SoundsManager>(managers);
		Add<MovelistManager>(managers);
		Add<EffectsManager>(managers, e => {
			// Effect prefabs are children of GameManagers and stay switched off.
			e.wood_little = Prefab<ParticleSystem>("fx_wood_little", managers.transform);
			e.wood_big = Prefab<ParticleSystem>("fx_wood_big", managers.transform);
			e.bottle = Prefab<ParticleSystem>("fx_bottle", managers.transform);
			e.dust = Prefab<ParticleSystem>("fx_dust", managers.transform);
			e.rage_aura = Prefab<ParticleSystem>("fx_rage_aura", managers.transform);
			e.bonus_money = Prefab<ParticleSystem>("fx_bonus_money", managers.transform);
			e.bonus_medKit = Prefab<ParticleSystem>("fx_bonus_medKit", managers.transform);
		});
		Add<CharacterFxManager>(managers, m => {
			List<CharacterFxManager.CharacterHitFx> list = new List<CharacterFxManager.CharacterHitFx>();
			// Five hit effects: Block spawns at the left hand, the rest at the head, each caching
			// four.
			foreach (string n in new[] { "HeavyHit", "SimpleHitPlayer", "SimpleHit", "BackHit", "Block" })
			{
				CharacterFxManager.CharacterHitFx fx = new CharacterFxManager.CharacterHitFx();
				fx.name = n;
				fx.spawnPoint = n == "Block" ? CharacterFxManager.HitFxSpawnPoint.LeftHand : CharacterFxManager.HitFxSpawnPoint.Head;
				fx.fxList = new ParticleSystem[] { Prefab<ParticleSystem>("fx_" + n, managers.transform).GetComponent<ParticleSystem>() };
				fx.cacheCount = 4;
				list.Add(fx);
			}
			m.list = list.ToArray();
		});
		Add<SAB2_GameManager>(managers);
		Add<CheatsManager>(managers);
		Add<LocalizationUtils>(managers);
		Add<NorronorAPIManager>(managers);
		Add<BonusManager>(managers);

		// The interface object is tagged "Interface" and also carries the flyer, off-game sound
		// and fader components.
		GameObject iface = Make("Interface", root.transform, "Interface");
		Add<SAB2_Interface>(iface);
		Add<FlyerManager>(iface);
		Add<SAB2_OffgameSoundsManager>(iface);
		Add<UIFader>(iface);
	}
}
