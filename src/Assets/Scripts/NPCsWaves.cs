/*
 * Drives enemy spawning for each level from a fixed table of wave entries. Each entry is released
 * once the number of non-player deaths reaches its threshold. When the level starts,
 * OnLevelStarted picks the table by scene name, sets the foe counter and starts a coroutine that,
 * a frame later, spawns every entry whose threshold is zero. After that, each non-player death
 * raises killCount, lowers the foe counter shown by the interface, and either spawns newly
 * eligible entries at once or schedules a delayed check that Update runs. Entries the manager
 * fails to spawn stay in the list and are retried a second later, and CheckIsLast reports when the
 * table is empty and no counted enemy remains active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// NPCs waves: menage the lvl wave to add enemy to lvl.
/// </summary>
public class NPCsWaves : MonoBehaviour
{
	/// <summary>
	/// NPCsManager found on the same GameObject in Awake; it performs the actual spawns and holds
	/// the active NPC list read by CheckIsLast.
	/// </summary>
	protected NPCsManager npcsManager;
	/// <summary>
	/// Interface component found by the "Interface" tag in OnLevelStarted; it must be assigned
	/// before IngameStarted or OnNotifyDeath send "UpdateFoes" to it, or those calls hit a null
	/// reference.
	/// </summary>
	protected SAB2_Interface interfaces;

	/// <summary>
	/// Number of non-player deaths since the level started, compared against each
	/// WaveItem.killCount threshold; it only grows until OnLevelStarted resets it to zero.
	/// </summary>
	protected int killCount;
	
	/// <summary>
	/// Entries not yet spawned for the current level; an entry is removed once spawned, so an empty
	/// list means the whole table has been released.
	/// </summary>
	protected List<WaveItem> levelWave;
	/// <summary>
	/// Time of the next pending spawn check on the TimeManager master clock, or -1 when none is
	/// pending; OnNotifyDeath only checks immediately while it is negative.
	/// </summary>
	protected float nextCheckSpawnTime;
	/// <summary>
	/// Foes left to show on the interface: the table size minus its non-enemy entries at level
	/// start, then minus one per non-player death.
	/// </summary>
	protected int totalEnemiesCount;
	
	/// <summary>
	/// Spawn the wave items whose kill count is reached
	/// </summary>
	protected void CheckSpawnNpc(float time)
	{
		// Walks backwards so RemoveAt(i) does not shift entries still to be visited; it also means
		// that among entries with the same threshold the later-listed one is attempted first, e.g.
		// in level_1 the first check tries index 7 before index 0.
		for(int i = levelWave.Count - 1; i >= 0; --i)
		{
			// An entry becomes eligible once killCount reaches its threshold; entries with
			// threshold 0 pass on the first call, made from SpawnFirstEnemies.
			if(levelWave[i].killCount <= killCount)
			{
				Character spawnedNpc = npcsManager.SpawnNpc(levelWave[i]);
				// A null result is treated as a failed spawn: the entry stays and a retry is set
				// one second after time, which Update picks up; several failures in one pass all
				// set the same value.
				if(null != spawnedNpc)
				{
				   // Removing only on success keeps failed entries for the retry, and the loop
				   // still goes on to try earlier eligible entries.
				   levelWave.RemoveAt(i);
				}
				else
				{
					// Later check
					nextCheckSpawnTime = time + 1f;
				}
			}
		}
	}

	
	/// <summary>
	/// Returns true only when every table entry has spawned and no active NPC is alive, counted as
	/// an enemy (neither Girl nor Pianist) and not grabbing a girl; with no active NPCs it returns
	/// true as soon as the table is empty.
	/// </summary>
	public bool CheckIsLast()
	{
		// Unspawned entries mean more foes are still to come, so the active NPCs are not examined.
		if(levelWave.Count > 0) return false;
		
		int remains=0;
		foreach(Character npc in npcsManager.ActiveNpcs)
		{
			// Girls and the Pianist are skipped, the same classes subtracted as non-enemies in
			// OnLevelStarted; an NPC grabbing a girl is also not counted.
			if(npc.IsDead == false && npc.characterClass != Character.CharacterClasses.Girl && 
				npc.characterClass != Character.CharacterClasses.Pianist && npc.IsGrabbingAGirl == false) remains++;
		}
		return (0 == remains);
	}

	private void Awake()
	{
		// Requires NPCsManager on the same GameObject; if it is absent, GetComponent gives null
		// and the first spawn call fails.
		npcsManager = gameObject.GetComponent<NPCsManager>();
	}
	
	
	// Update is called once per frame
	void Update() 
	{
		// Reads the same TimeManager master clock as OnNotifyDeath and SpawnFirstEnemies, so
		// scheduled times compare on one timeline.
		float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

		// A positive nextCheckSpawnTime marks a pending check and -1 means none, so nothing spawns
		// between deaths unless a retry or delay was scheduled.
		if(nextCheckSpawnTime > 0.0f && 
		   elapsedTime >= nextCheckSpawnTime) 
		{
			// Cleared before calling CheckSpawnNpc so that a failure inside it can schedule a
			// fresh retry without being overwritten afterwards.
			nextCheckSpawnTime = -1.0f;
			CheckSpawnNpc(elapsedTime);
		}
	}
	
	/// <summary>
	/// Not called in this class; it pushes the starting foe count to the interface and relies on
	/// OnLevelStarted having set interfaces and totalEnemiesCount first.
	/// </summary>
	private void IngameStarted()
	{
		interfaces.SendMessage("UpdateFoes", totalEnemiesCount);
	}
	
	/// <summary>
	/// Coroutine started at the end of OnLevelStarted; it starts the manager's spawning before the
	/// first CheckSpawnNpc, which releases every entry with threshold 0.
	/// </summary>
	private System.Collections.IEnumerator SpawnFirstEnemies()
	{
		yield return new WaitForEndOfFrame();		// Have to wait to get the right player position... in OnLevelStarted it is to soon !
		npcsManager.StartSpawning();
		// Passing the current master time lets any failed initial spawn be retried one second
		// later.
		CheckSpawnNpc(TimeManager.Instance.MasterSource.TotalTime);
	}
	
	/// <summary>
	/// Resets per-level state and builds the wave table for the loaded scene; each WaveItem row
	/// gives class, spawn mode, position, target, item action and the kill count that releases it.
	/// </summary>
	private void OnLevelStarted()
	{	
		killCount = 0;	
		// Table entries that are not foes; only the Saloon (the Pianist) and Ranch (two Girls)
		// levels set it.
		int nonEnemiesCount = 0;
		// No check is pending at level start; the first spawns come from SpawnFirstEnemies.
		nextCheckSpawnTime = -1.0f;
		// Requires an object tagged "Interface" carrying an SAB2_Interface component in the scene.
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();		
	
		// Selects the table by the loaded scene name; names not listed fall to an empty table.
		switch(Application.loadedLevelName)
		{
			case "level_1":		// Immigrants !
				// Level 1: eight threshold-0 entries spawn at once and the rest appear as kills
				// reach 1, 4, 6, 10 and 11; with 19 entries and no non-enemies the foe counter
				// starts at 19.
				levelWave = new List<WaveItem>() 
				{ 
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(0.5f, 0.0f, -1.2f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(1.7f, 0.0f, -1.2f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(7f, 0.0f, -0.9488415f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(9f, 0.0f, -0.9488415f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(3.855499f, 0.0f, -0.5488415f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(5.56656f, 0.0f, -6.618908f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(11.73397f, 0.0f, -6.694355f), AiTarget.Player, AiItemAction.None, 0),

					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(1.957561f, 0.0f, -3.64936f), AiTarget.Player, AiItemAction.Catch, 1),	// 1
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(1.957561f, 0.0f, -3.64936f), AiTarget.Player, AiItemAction.None, 4),	// 1
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(1.957561f, 0.0f, -3.64936f), AiTarget.Player, AiItemAction.None, 4),	// 1
					
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(5.56656f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.None, 6),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.CloserAi, AiItemAction.None, 6),
					
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(5.56656f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.None, 10),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Fake, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.Catch, 10),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Fake, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.None, 10),

					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.RandomAi, AiItemAction.None, 11),	// 9
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.None, 11),	// 9
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(8.540102f, 0.0f, -6.618908f), AiTarget.Player, AiItemAction.None, 11),	// 9
				};
				break;
			case "level_2":		// Jail
				// Level 2: nine entries spawn at start; three entries share threshold 3 (the wave
				// 2 pair and wave 3), so the third kill releases all of them in one pass.
				levelWave = new List<WaveItem>() 
				{ 
					// wave 1
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(2.193779f, 0.0f, -0.9033656f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(4.180079f, 0.0f, -1.89381f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(5.541879f, 0.0f, -0.1382861f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(8.674061f, 0.0f, 1.181422f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(9.955458f, 0.0f, -0.1717257f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(11.24608f, 0.0f, 1.225523f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(8.187312f, 0.0f, -9.818275f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(0.1423919f, 0.0f, -4.290439f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.World, new Vector3(1.58955f, 0.0f, 2f), AiTarget.Player, AiItemAction.None, 0),
								
					// wave 2
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Door, new Vector3(0.1423919f, 0.0f, -4.290439f), AiTarget.Player, AiItemAction.None, 3),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Door, new Vector3(1.58955f, 0.0f, 2.442639f), AiTarget.Player, AiItemAction.None, 3),
					
					// wave 3
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Fake, new Vector3(1.58955f, 0.0f, 2.442639f), AiTarget.RandomAi, AiItemAction.Catch, 3),
					
					// wave 4
					new WaveItem(Character.CharacterClasses.BossJailer, AiSpawnPosition.Door, new Vector3(6.887959f, 0.0f, 6.186124f), AiTarget.CloserAi, AiItemAction.None, 7),

					// wave 5
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Door, new Vector3(6.887959f, 0.0f, 6.186124f), AiTarget.Player, AiItemAction.Catch, 8),
										
					// wave 6
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(6.887959f, 0.0f, 6.186124f), AiTarget.RandomAi, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Fake, new Vector3(6.887959f, 0.0f, 6.186124f), AiTarget.Player, AiItemAction.None, 9),
										
					// wave 7
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Fake, new Vector3(6.887959f, 0.0f, 6.186124f), AiTarget.Player, AiItemAction.Catch, 11),
				};
				break;
			case "level_3":		// Saloon
				// The Pianist row below is not a foe, so it is left out of the counter.
				nonEnemiesCount = 1;
				// Level 3: 19 entries minus the Pianist give a starting foe count of 18.
				levelWave = new List<WaveItem>()
				{
					// First step, generate 5 wilds
					new WaveItem(Character.CharacterClasses.Pianist, AiSpawnPosition.World, new Vector3(-1.080625f, 0.0f, -0.8487999f), AiTarget.None, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(10.25439f, 0.0f, 0.03992149f), AiTarget.Pianist, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(9.257308f, 0.0f, -1.461856f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(12.37232f, 0.0f, -6.206641f), AiTarget.Pianist, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(7.841225f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.RandomAi, AiItemAction.None, 0),
					
					// Second step, generate 2 wilds and a saloon fight ! (3)
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.None, 1),
					
					// wave 2k: fake entry to prevent 3rd wave instead of 2
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.RandomAi, AiItemAction.None, 2),

					// 2 waves
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Pianist, AiItemAction.Catch, 5),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.Catch, 5),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.CloserAi, AiItemAction.None, 5),

					// 3 waves
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Pianist, AiItemAction.None, 7),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.RandomAi, AiItemAction.None, 7),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.Catch, 9),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.RandomAi, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Pianist, AiItemAction.None, 10),
					
					// 2 waves
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.None, 11),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Pianist, AiItemAction.None, 12),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(-0.397022f, 0.0f, -9.969589f), AiTarget.Player, AiItemAction.Catch, 12),
				};
				break;
			case "level_4": 	// Train
				// Level 4: 24 entries, eight at start; the last four share threshold 14 and are
				// all released by the fourteenth kill.
				levelWave = new List<WaveItem>()
				{
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.World, new Vector3(8.948393f, 0.0f, -0.6842326f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.World, new Vector3(7.695955f, 0.0f, -3.347834f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.World, new Vector3(8.413267f, 0.0f, -6.311186f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.World, new Vector3(8.413267f, 0.0f, -8.311186f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.World, new Vector3(4.810352f, 0.0f, 0.6306216f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.World, new Vector3(2f, 0.0f, -0.9033656f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.World, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.World, new Vector3(3.902156f, 0.0f, -6.824797f), AiTarget.CloserAi, AiItemAction.None, 0),
					
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.None, 1),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Fake, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 2),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Fake, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.Catch, 5),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 5),
					
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Fake, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 7),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.Catch, 7),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Fake, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 7),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.None, 7),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.Catch, 9),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.None, 10),
					
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.Catch, 10),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.Catch, 14),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.None, 14),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.Player, AiItemAction.None, 14),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(3f, 0.0f, -3.191555f), AiTarget.CloserAi, AiItemAction.Catch, 14),
				};
				break;
			case "level_5":	// Canyon: We Come In Peace !
				// Level 5: the BossIndian shares threshold 9 with an Indian, so both are released
				// by the ninth kill.
				levelWave = new List<WaveItem>()
				{
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(2.193779f, 0.0f, -0.9033656f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(4.061066f, 0.0f, -1.763981f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(8.348596f, 0.0f, -0.3951875f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(10.60778f, 0.0f, -0.395187f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(0.6109486f, 0.0f, -4.863388f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(2.686555f, 0.0f, -4.863388f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(5.91124f, 0.0f, 0.4144049f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(10.43554f, 0.0f, -4.297126f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.World, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.None, 0),
					
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.None, 2),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.CloserAi, AiItemAction.Catch, 2),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.None, 3),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.Catch, 4),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.CloserAi, AiItemAction.None, 4),
					
					new WaveItem(Character.CharacterClasses.BossIndian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.Catch, 11),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.Catch, 13),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Fake, new Vector3(2.739801f, 0.0f, -9.132533f), AiTarget.Player, AiItemAction.Catch, 14),
				};
				break;
			case "level_6":	// Ranch: The Girl
				// The two Girls are not foes, so they are subtracted from the counter.
				nonEnemiesCount = 2;
				// Level 6: the Girls use target None, and most later entries target the Girl
				// class.
				levelWave = new List<WaveItem>()
				{
					new WaveItem(Character.CharacterClasses.Girl, AiSpawnPosition.World, new Vector3(4f, 0.0f, -9.227465f), AiTarget.None, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Girl, AiSpawnPosition.World, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.None, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(8.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(10.96091f, 0.0f, -7.579357f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(11.48277f, 0.0f, -10.18704f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(0.08168173f, 0.0f, -1.949846f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(0.1838942f, 0.0f, -10.2635f), AiTarget.Girl, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 1),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 2),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 4),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 6),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.RandomAi, AiItemAction.None, 6),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 8),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 8),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.None, 9),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Fake, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Player, AiItemAction.Catch, 9),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(4.205655f, 0.0f, -2.806522f), AiTarget.Girl, AiItemAction.Catch, 9),
				};
				break;
			case "level_7": 	// Far West
				levelWave = new List<WaveItem>()
				{
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.World, new Vector3(0.5878502f, 0.0f, -2.919945f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(6.218821f, 0.0f, -0.1981642f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(8.72069f, 0.0f, -4.139241f), AiTarget.Player, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.World, new Vector3(0.5984914f, 0.0f, 1.194345f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.World, new Vector3(2.348331f, 0.0f, 1.250463f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.World, new Vector3(5.348331f, 0.0f, 1.550463f), AiTarget.RandomAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.World, new Vector3(3.2006f, 0.0f, -3.697123f), AiTarget.CloserAi, AiItemAction.None, 0),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.World, new Vector3(5.11803f, 0.0f, -3.420182f), AiTarget.CloserAi, AiItemAction.None, 0),
					
					new WaveItem(Character.CharacterClasses.Cowboy, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.None, 1),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.None, 1),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Fake, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.Catch, 3),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.RandomAi, AiItemAction.None, 3),
					new WaveItem(Character.CharacterClasses.Indian, AiSpawnPosition.Fake, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.None, 3),
					new WaveItem(Character.CharacterClasses.Nordist, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.None, 6),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.RandomAi, AiItemAction.None, 6),
					new WaveItem(Character.CharacterClasses.Sudist, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.Catch, 6),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(7.5f, 0.0f, -8.020044f), AiTarget.Player, AiItemAction.Catch, 7),
					new WaveItem(Character.CharacterClasses.Mexican, AiSpawnPosition.Fake, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.Player, AiItemAction.None, 10),
					new WaveItem(Character.CharacterClasses.BossFinal, AiSpawnPosition.Door, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.Player, AiItemAction.None, 11),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Fake, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.Player, AiItemAction.None, 12),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Door, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.CloserAi, AiItemAction.None, 12),
					new WaveItem(Character.CharacterClasses.Inmate, AiSpawnPosition.Fake, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.Player, AiItemAction.Catch, 12),
					new WaveItem(Character.CharacterClasses.Bandit, AiSpawnPosition.Door, new Vector3(2.955048f, 0.0f, 7.386125f), AiTarget.Player, AiItemAction.Catch, 14),
				};
				break;
			default:
				// Unknown scenes get an empty table, so the foe counter starts at 0 and
				// CheckIsLast depends only on the active NPCs.
				levelWave = new List<WaveItem>();
				break;
		}
		// Example: level_6 has 18 entries and nonEnemiesCount 2, giving 16 foes.
		totalEnemiesCount = levelWave.Count - nonEnemiesCount; // Total enemies = wave count without some enemies (saloon fight & ranch fight)

		// The first spawns are deferred to the coroutine, so they happen after the current frame
		// ends.
		StartCoroutine(SpawnFirstEnemies());
	}
	
	/// <summary>
	/// Not called in this class; it handles any NPC death except the human player's, so Girl or
	/// Pianist deaths also count here because only IsHumanPlayer is checked.
	/// </summary>
	private void	OnNotifyDeath(Character whoIsDead)
	{
		if(whoIsDead.IsHumanPlayer == true) return;
		
		float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

		// Raising killCount before the check is what makes the next threshold reachable: in
		// level_1 the first kill brings it to 1 and releases the entry with threshold 1.
		killCount++;
		totalEnemiesCount--;
		interfaces.SendMessage("UpdateFoes", totalEnemiesCount);
		
		// Spawns at once only when no check is pending; if a retry or delay is already scheduled,
		// Update handles the newly eligible entries at that time.
		if(nextCheckSpawnTime < 0.0f) 
		{
			CheckSpawnNpc(elapsedTime);
		}
		
		// Still negative means the immediate check had no failure, so a delayed follow-up check is
		// scheduled; a retry set by the failure path is kept as it is.
		if(nextCheckSpawnTime < 0.0f)
		{
			// Random.Range(0, 1000) gives 0 to 999, % 5 reduces it to 0..4 and * 0.8 makes steps
			// of 0.8, so the delay is 0.5 to 3.7 seconds; e.g. 437 % 5 = 2, 2 * 0.8 = 1.6, delay
			// 2.1 seconds.
			nextCheckSpawnTime = elapsedTime + 0.5f + UnityEngine.Random.Range(0, 1000) % 5 * 0.8f;
		}
	}
	
	/// <summary>
	/// How to spawn.
	/// </summary>	
	public enum AiSpawnPosition
	{
		/// <summary>
		/// Spawn mode carried in WaveItem.spawnPos to NPCsManager.SpawnNpc; in the tables every
		/// threshold-0 entry is World, while Door and Fake appear only for later entries.
		/// </summary>
		World = 0,	
		Door,
		Fake,
	}
	
	/// <summary>
	/// Where to go.
	/// </summary>	
	public enum AiTarget
	{
		/// <summary>
		/// Target carried in WaveItem.target; in the tables None is given only to the Pianist and
		/// the Girls.
		/// </summary>
		None = 0,
		Player,
		Girl,
		CatchCloser,
		CloserAi,
		Pianist,
		RandomAi,
	}
	
	/// <summary>
	/// What do with item
	/// </summary>	
	public enum AiItemAction
	{
		/// <summary>
		/// Item behaviour carried in WaveItem.itemAction to the spawned NPC's setup in NPCsManager.
		/// </summary>
		None = 0,
		Catch,
		PutInHand,
	}
	
	/// <summary>
	/// Structure to construct a wave item.
	/// </summary>	
	public struct WaveItem
	{
		/// <summary>
		/// Class of character to spawn; the whole struct is handed to NPCsManager.SpawnNpc.
		/// </summary>
		public Character.CharacterClasses clazz;
		public AiSpawnPosition spawnPos;
		/// <summary>
		/// World position per entry; later entries often repeat one point, e.g. every Door and Fake
		/// entry in level_4 uses (3, 0, -3.191555).
		/// </summary>
		public Vector3 pos;
		public AiTarget target;
		public AiItemAction itemAction;
		/// <summary>
		/// Release threshold: the entry becomes eligible once NPCsWaves.killCount is at least this
		/// value, and 0 means it spawns at level start.
		/// </summary>
		public int killCount;

		/// <summary>
		/// Field-by-field constructor taking arguments in the same order as the table rows.
		/// </summary>
		public WaveItem(
			Character.CharacterClasses _clazz, 
			AiSpawnPosition _spawnPos,
			Vector3 _pos,
			AiTarget _target,
			AiItemAction _itemAction,
			int _killCount)
		{
			clazz = _clazz;
			spawnPos = _spawnPos;
			pos = _pos;
			target = _target;
			itemAction = _itemAction;
			killCount = _killCount;
		}
	}
}
