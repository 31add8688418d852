/*
 * Pools particle systems per named effect. Start calls InitCache on each entry, which instantiates
 * cacheCount inactive copies of every prefab. PlayCharacterFx finds an entry by name, takes an
 * inactive instance from it, places it at the character's spawn transform, gives it a random
 * rotation and plays it. Update deactivates instances whose particles have all died, which returns
 * them to the pool.
 */
using UnityEngine;
using DALTETEC.Core;

[AddComponentMenu("SaloonBrawl_2/CharacterFxManager")]
public class CharacterFxManager : MonoBehaviour
{
	public enum HitFxSpawnPoint
	{
		Head,
		LeftHand,
		RightHand,
		Back
	};

	[System.Serializable]
	public class CharacterHitFx
	{
		public string name;
		public HitFxSpawnPoint spawnPoint;
		public Vector3 offset;
		public Vector3 cameraOffset;

		public ParticleSystem[] fxList;
		public int cacheCount;
		protected ParticleSystem[] cache;
		
		public void InitCache()
		{
			// For example, 2 prefabs × cacheCount 3 give 6 slots, filled in prefab order.
			cache = new ParticleSystem[fxList.Length * cacheCount];
			
			int idx = 0;
			foreach (ParticleSystem fx in fxList)
			{
				for (int i = 0; i < cacheCount; i++)
				{
					ParticleSystem fxInstance = cache[idx++] = (ParticleSystem)Instantiate( fx );
					// Pooled instances survive scene loads.
					DontDestroyOnLoad( fxInstance.gameObject );
					fxInstance.gameObject.SetActiveRecursively(false);
				}
			}

			// With several prefabs, shuffling mixes the variants so that the random probe picks
			// among them.
			if (fxList.Length > 1)
			{
				CoreUtils.Shuffle<ParticleSystem>(cache, new System.Random());
			}
		}
		
		public ParticleSystem GetFreeFx()
		{
			int cacheLength = cache.Length;
			// The search probes linearly from a random slot and wraps around; with a length of 6
			// and a start of 4, it checks 4, 5, 0, 1, 2, 3 and returns null if every slot is
			// active.
			int rnd = Random.Range(0, cacheLength);
			
			int idx = 0;
			for (; cache[(rnd + idx) % cacheLength].gameObject.active && idx < cacheLength; idx++) {}
			
			if (idx < cacheLength)
			{
				return cache[(rnd + idx) % cacheLength];
			}

			return null;
		}

		public void DisableDeadFx()
		{
			foreach (ParticleSystem ps in cache)
			{
				if (!ps.gameObject.active) continue;
				
				// IsAlive(true) also checks child systems, so an instance stays active until all
				// of its particles are gone.
				if (ps.IsAlive(true))
				{
					continue;
				}

				ps.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public CharacterHitFx[] list;

	public bool PlayCharacterFx(Character actor, CharacterFx actorFx, string name)
	{
		foreach (CharacterHitFx hitFx in list)
		{
			if (hitFx.name.Equals(name))
			{
				ParticleSystem fx = hitFx.GetFreeFx();
				if (null == fx)
				{
					// If an entry has no free instance, later entries with the same name are
					// tried.
					continue;
				}
				
				Transform spawnPoint = null;
				switch (hitFx.spawnPoint)
				{
					case HitFxSpawnPoint.Head: 
						spawnPoint = actorFx.head;
						break;
						
					case HitFxSpawnPoint.LeftHand: 
						spawnPoint = actorFx.leftHand;
						break;
						
					case HitFxSpawnPoint.RightHand: 
						spawnPoint = actorFx.rightHand;
						break;

					case HitFxSpawnPoint.Back: 
						spawnPoint = actorFx.back;
						break;
				}
				
				if (null == spawnPoint)
				{
					Debug.Log("NODE NOT FOUND: \"" + hitFx.spawnPoint + "\" ("+ actor.name +")");
					// A missing spawn point ends the call; the chosen instance was never
					// activated, so it stays free.
					return false;
				}

				fx.gameObject.SetActiveRecursively(true);

				// offset is applied in the spawn point's local space, while cameraOffset is
				// converted from camera space, so (0,0,-0.5) moves the effect toward the camera.
				fx.transform.position = spawnPoint.TransformPoint(hitFx.offset) + Camera.main.transform.TransformDirection(hitFx.cameraOffset);
				fx.transform.localRotation = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));

				// Clearing leftover particles and resetting the time make a reused instance start
				// fresh.
				fx.Clear();

				fx.playbackSpeed = 1.0f;
				fx.time = 0.0f;
				fx.Play(true);
				
				return true;
			}
		}

		return false;
	}

	private void Start()
	{
		foreach (CharacterHitFx hitFx in list)
		{
			hitFx.InitCache();
		}
	}
	
	private void Update()
	{
		foreach (CharacterHitFx hitFx in list)
		{
			hitFx.DisableDeadFx();
		}
	}
}
